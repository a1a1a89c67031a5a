    public static class UIAssistent
    {
        /// <summary>
        /// Сопоставляет множественное число
        /// </summary>
        /// <param name="value">Число, на основе которого будет выбраться множественное число</param>
        public static string GetMultiPrefix(int value)
        {
            // Only the last digit counts, for example 11 gives "_single" and 12 to 14 give
            // "_multi", unlike usual plural rules. Negative values give negative remainders and
            // end in "_multi_2".
            value = value % 10;
            if (value == 1)
                return "_single";
            if (value < 5 && value != 0)
                return "_multi";
            else
                return "_multi_2";
        }

        /// <summary>
        /// Преобразует значение из секунд в 
        /// минуты/часы/дни в сокращённом виде
        /// </summary>
        /// <param name="value">Значение в секундах</param>
        /// <returns>Результат в строковом представлении в сокращённом виде</returns>
        public static string ConvertSecondsToTimeReduction(int value)
        {
            var l = Boot.Localization;
            // Picks the largest unit under which the value stays, and truncates: 7199 seconds
            // gives 1 hour, 59 seconds gives 0 minutes.
            if(value < 60 * 60 * 24)
            {
                if(value < 60 * 60)
                {
                    return ((int)(value / 60)) + " " + l.Get("time_min_reduction");
                }
                else
                {
                    return ((int)(value / 60 / 60)) + " " + l.Get("time_hour_reduction");
                }
            }            
            else
            {
                 return ((int)(value / 60 / 60 / 24)) + " " + l.Get("time_day_reduction");
            }
        }

        /// <summary>
        /// Преобразует значение из секунд в 
        /// минуты/часы/дни без сокращения
        /// </summary>
        /// <param name="value">Значение в секундах</param>
        /// <returns>Результат в строковом представлении</returns>
        public static string ConvertSecondsToTime(int value)
        {
            var l = Boot.Localization;
            if(value < 60 * 60 * 24)
            {
                if(value < 60 * 60)
                {
                    return ((int)(value / 60)) + " " + l.Get("time_min");
                }
                else
                {
                    return ((int)(value / 60 / 60)) + " " + l.Get("time_hour");
                }
            }            
            else
            {
                 return ((int)(value / 60 / 60 / 24)) + " " + l.Get("time_day");
            }            
        }

        /// <summary>
        /// Truncates, for example 1999 gives "1 K" and 2500000 gives "2 M". Negative values always
        /// print in full.
        /// </summary>
        public static string ValueToStringView(int value)
        {
            if (value < 1000000)
                if (value < 1000)
                    return value.ToString();
                else
                    return value / 1000 + " K";
            else
                return value / 1000000 + " M";
        }
    }
