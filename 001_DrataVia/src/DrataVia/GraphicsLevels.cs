/*
 * Names three graphics levels, Low through High, valued 0 to 2.
 */
namespace DrataVia {
    public enum GraphicsLevels {
        Low, Medium, High
    }
}
