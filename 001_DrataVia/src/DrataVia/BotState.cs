/*
 * Names four bot states, pairing stopped or moving with shooting or not.
 */
namespace DrataVia {
    public enum BotState {
        Stopped,
        StoppedShooting,
        GoNoShooting,
        GoShooting
    }
}
