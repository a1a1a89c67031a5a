/*
 * Names sail skins from Default at 0; MaxSkin, placed last, equals the skin count, fifteen.
 */
namespace DrataVia {
    public enum SailsSkinType {
        Default,
        Conquistador,
        Democracy,
        Demon,
        Dragon,
        Lily,
        Neptune,
        Octopus,
        Phoenix,
        Pirate,
        Royal,
        Spades,
        Templar,
        Halloween,
        Asian,
        MaxSkin
    }
}
