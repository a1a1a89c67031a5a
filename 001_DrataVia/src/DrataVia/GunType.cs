/*
 * Names two gun types, Small at 0 and Heavy at 1.
 */
namespace DrataVia {
    public enum GunType {
        Small,
        Heavy
    }
}
