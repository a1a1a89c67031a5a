/*
 * Hands out bot display names from a fixed list without repeating one within the same generator.
 * The constructor fills a pool with every index of Names. Each RandomName call picks a random
 * remaining index, removes it from the pool and returns the name at that index. Separate
 * generators keep separate pools, so two generators can hand out the same name.
 */
using System;
using System.Collections.Generic;

namespace DrataVia
{
    public class BotNameGen
    {
        /// <summary>
        /// Indices into Names not yet handed out; the pool shrinks by one on each call.
        /// </summary>
        private List<int> _nameIndices;

        public BotNameGen()
        {
            _nameIndices = new List<int>();

            // Uses the array length at construction time, so the pool covers Names as it stood
            // then.
            for (var i = 0; i < Names.Length; i++)
            {
                _nameIndices.Add(i);
            }
        }

        public string RandomName()
        {
            // Removal by value is exact here because each index was added once. With a pool of {0,
            // 1, 2} and a pick of 1, the pool becomes {0, 2} and Names[1] is returned.
            var index = _nameIndices.RandomElement();
            _nameIndices.Remove(index);
            return Names[index];
        }

        /// <summary>
        /// Public, static, mutable array shared by every generator; entries are returned exactly as
        /// written.
        /// </summary>
        public static string[] Names = new[]
        {
            "Амос", "Ариэль", "Avi", "Калеб", "David", "Ефраим", "Eliezer", "Elisha",
            "Ezra", "Levi", "Lori", "Натан", "Micha", "Meshulam", "Moshe", "Oren", "Peretz",
            "Rachamim", "Рафик", "Seth", "Shabtai", "Tuvia", "Shmuel", "Ури",
            "Yehoshua", "Yehuda", "Yochanan", "Yosef", "Йона", "Zev", "Zalman", "EatShit",
            "КурицаКурица", "Доwиk", "wерстка", "xXx 666", "Coolest Monkey", "Jesus The Mexican",
            "IQ 87", "Стетхем blyat", "BlAzEr 2007", "Мамка с собрания", "ЛилПип погиб", "Твой Ветеринар",
            "mQ!", "*GamEOveR*", "--_Peace*DuKe_--", "My}|{uk", "TaTaPuH", "Bo_OM", "Psycho",
            "Aleksey_X", "*DIMASIK*", "SnI kErS", "я твоя", "Sияние_zвездЫ", "Вишенка",
            "¦ М-А-Л-Ы-Ш-К-А¦", "Infinity", "Fucking C@t Hero", "AlexСПб", "SUPERMAN", "Alexandr M.",
            "rullit", "Кабанчег", "Маркиз", "Фаберже", "$koresh$", "Парикмахер IRA",
            "нагибатоR_2k4", "ОрионШолопай", "Дядя", "Russian", "3Jlou_4uTep", "LIJyXeP",
            "4и®КаШ", "СТАРЫЙ ДРУГ", "Нарколог", "БАБАЙ", "K_I_N_G", "SkOrPiAnUs", "TOUGH-_-GUY",
            "Раф_Н_таФ", "Waver", "Føxŷ_oxxxŷ", "JoKeR :D", "Я ТуТ_Ты_ТрУп0_0", "SuDDenLy",
            "Верни", "папа", "МистеР", "минер Б_г", "АлkогоLь", "<Безумный>", "lllokoladnый",
            "М@йонеZ", "VinigReT", "Говяжий @", "КоLesø", "Хейзи", "_Валентин M1", "Принцесса",
            "kazemiRRR!", "Ботинок", "посудина", "Chisto po kaefu",

            "Горchiчка", "-раеф-из-кинг-", "vvichouze", "-- karantин --", "kenguru_poutru",
            "shakabra!!", "Chooshock", "Wonderpoo", "ЛОВИ!!!", "Fat_Kaji", "Владислав",
            "Капитат", "Кегельбан", "MarhmelloW", "-=Loseeer=-", "Garmoshka!", "Gloryholes_Keeper",
            "Nose_Less", "==AFRRRIKA==", "Homeboy 0_0", "Rude & Nude", "PURE KRAPPIVA",
            "Cтелс", "Ильинична", "Больше", "cezar joint", "Клумб", "Sombrero", "Петра",
            "Кама Пуля", "Игрушка Дьявола", "Taaa Shaaa", "Eskimo", "より多くの愛", "> чем корабль",
            "tnn, beach!", "Свидетель", "[Garazhny kooperativ]", "[Buryat Anonimas] Josh", "[Buryat Anonimas] Greg",
            "[Buryat Anonimas] Petr", "[Buryat Anonimas] Ivan", "Feis reper", "Somebody to Love", "EestCoast MFK",
            "Shampur---0", "MammaMiaItalia", "John Doe", "Ероха", "Mister piklz", "Rare Black Shrek", "Tolik Musor",
            "Pablo Escobar", "Alisher Cocaine", "<Бочонок>", "KazaхstaN DOPE", "GiletteRunner", "Domkrat Turetto",
            "ℜussia |Shedraya", "Black Swag Putin", "[PIMP Island]", "Lil Tatarin", "PePE", "Vlados Poltos",
            "Большой", "Turbina", "🟈Moloch🟈", "Turkish Delight ☪", "Hot Pjes", "pink buffalo", "Nessa",
            "N.E.V.E.N", "JIuMoH4eG", "SmoKKeR", "MANDARIN",
            
            "-k0FFe-", "kefir", "Кара", "Agressor", "НУБОкиллер", "Bubbly", "VeroN", "Bаunty",
            "Klaimmor", "Black_Wolf", "Jopa", "Algrinus", "DEADSHOT", "HowlClaw", "Vito_Scaletta",
            "Đéɱǿή", "E2E4", "Liona", "Sting", "Iguana", "Jasper", "Mau Mau", "Sweetheart",
            "EnroKnights", ":AnGeL:", "Chilly", "Frost1k", "Houte", "Lixo", "Madeon", "Shad0w", "Skrill",
            "Artcross", "BaRsIk", "Beautiful", "D1amondL1on", "IIo3uTuB4uK", "Be3yN4uk", "Mr.Nobody",
            "Strannik", "Dreammer", "Шаман", "Reimon", "Killer_Man", "TheBrain", "default", "Kreator", "H1net",
            "Rezak", "Activator", "Alienovod", "AnimeNeko",
            "EvilRick", "Marshal", "Neoblink", "stylin", "Wulfy", "Antawari", "Baner", "BAZOSE", "Brendon",
            "diego81", "DRANDO", "Fireman", "Kalleos", "Objora", "DaRamirez", "dngr", "GAY", "gtyroumn",
            "HerMajor", "Lev", "MrSybian", "Occhi", "Pyramide", "Shawn", "Silke24", "sjel_", "Stalwart", "Tokyo",
            "YAMAHAь", "Диверсант", "Од1нокий", "5енталон", "ABIREGE", "addams", "alephnull", "angeldavid",
            "AnimeMatt", "AnimePete", "AnimePub", "assasin", "Atauz", "Azim", "BIWA", "blazingice", "boobaa",
            "BUHUJEV", "cipy", "clop", "COJEH", "CULERUTO", "danielz", "DEGAMAN", "DEPEFIZ", "desx", "Dimidrol",
            "dragova", "Dromar", "dwellshere", "dynamo", "EFOXUGOR", "EmperorCezar", "End3r", "FAHE", "Farrux",
            "FlEeFlIcK", "Fureks", "gantchev", "ggerman", "Grusha", "guyver6", "HAGARE", "halorgium", "hermit_",
            "hugozzzz", "Iamanub", "IIIaJIyn", "IIRC", "Ivan Comandir", "Jary", "JeKo", "jxmiller", "Kampot", "Kappa",

            "Eclipse", "Goobers", "HouseholdItem", "KiberTron", "Main", "Painkiller", "Qutlaptor", "Tailer", "Воин",
            "Ambitrion", "bomj v atake", "Dustup", "EnderDe", "FlooMeer", "He4ayHo", "HoundRogerson", "johnny28",
            "KajiuTEC",
            "Kuku", "MODELbER", "Piffy", "Strawberry", "bombom", "dezlife", "Fol", "Gorda", "HouruSinkara", "Hpdriver",
            "Mani_ek",
            "Магистр", "ГорячаяЛегенда", "НурегХ", "СУПЕР СОЛДАТ", "СнейФорт", "Pru3paK", "Лиса_Алиса", "Хесвент",
            "DiMaSTinG", "деддок",
            "Pingator", "Drob", "Eretik", "kR4b1k", "MadBrother", "Puulden", "Somik", "Trololo", "Верифай", "Хейвен",
            "ЭкЗоРцИсТ",
            "BANIP", "Firo", "Konkurent", "OLUKO",
            "Vrulya", "Kozinak II"
        };
    }
}
