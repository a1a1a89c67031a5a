/*
 * Names five languages, Ru at 0 through Ger at 4.
 */
namespace DrataVia {
    public enum Languages {
        Ru, Eng, Ch, Fr, Ger
    }
}
