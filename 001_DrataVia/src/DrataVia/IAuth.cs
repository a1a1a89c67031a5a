/*
 * Sign-in contract reporting results through Success and Failure events, tagged with an AuthType.
 */
using System;

namespace DrataVia {
    public interface IAuth {
        event EventHandler Success;
        event EventHandler Failure;

        AuthType AuthType { get; }

        void SignOut();
        void SignIn();
    }
}
