/*
 * Names left or right alignment with explicit values 0 and 1.
 */
namespace DrataVia {
    public enum EAlign {
        Left = 0,
        Right = 1
    }
}
