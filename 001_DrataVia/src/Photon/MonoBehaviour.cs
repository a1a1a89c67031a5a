/*
 * Base behaviour that looks up its PhotonView with PhotonView.Get on first access and keeps it for
 * later calls.
 */
using UnityEngine;

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        private PhotonView pvCache;
        public PhotonView photonView
        {

            get
            {
				// A null result is not kept, so the lookup repeats on each access until a view is
				// found.
				if (this.pvCache == null)
                {
          
					this.pvCache = PhotonView.Get(this);
                }

                return this.pvCache;
            }
        }
    }
}
