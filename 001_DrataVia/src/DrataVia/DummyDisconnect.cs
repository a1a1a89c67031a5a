/*
 * Implements IBehaviour with an empty Handle, so handling it starts nothing.
 */
using Common;
using UnityEngine;
using Warship.Models.State;

namespace DrataVia
{
    public class DummyDisconnect : IBehaviour
    {
        public void Handle()
        {
        }
    }
}
