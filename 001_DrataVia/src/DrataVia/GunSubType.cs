/*
 * Names two gun subtypes, Empty at 0 and Barrel at 1.
 */
namespace DrataVia {
    public enum GunSubType {
        Empty, Barrel
    }
}
