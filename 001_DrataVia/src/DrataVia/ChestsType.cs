/*
 * Names four chest kinds; declared order sets values, so gold is 1 and silver 2.
 */
namespace DrataVia {
    public enum ChestsType {
        bronze,
        gold,
        silver,
        vip  
    }
}
