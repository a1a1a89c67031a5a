/*
 * Names battle maps; Count, placed last, equals the number of maps, six.
 */
namespace DrataVia {
    public enum MapsBattle {
        Map_Battle_Barbados,
        Map_Battle_Norway,
        Map_Battle_Scotland,
        Map_Battle_Thailand,
        Map_Battle_Tutorial,
        Map_Battle_Tutorial1x1,
        Count
    }
}
