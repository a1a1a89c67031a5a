/*
 * Names the flag choices, from Default at 0 onward in declared order; MaxFlag, placed last, equals
 * the number of members before it.
 */
namespace DrataVia {
    public enum FlagType {
        Default, Argentina, Australia, Austria, Belgium, Brazil, Canada, Chile, China, CzechRepublic, Denmark, Egypt,
        Finland, France, Germany, Greece, HongKong, Hungary, India, Indonesia, Ireland,
        Israel, Italy, Japan, Kuwait, Latvia, Lebanon, Malasya, Mexico, Netherlands, NewZealand, Norway, Philippines, Poland,
        Portugal, Romania, Russia, SouthKorea, SAR, SaudiArabia, Singapore, Spain, Sweden, Switzerland, Taiwan, Thailand, Turkey, UAE, UK, Ukraine, USA, Vietnam,
        Belarus,
        StAndrews, Undead, Pirate, Asia, MaxFlag
    }
}
