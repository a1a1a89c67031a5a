/*
 * Base for pooled objects spawned over Photon. The network instantiate callback records the
 * PhotonView and runs the OnPhotonSpawn hook. PhotonDespawn runs OnPhotonDespawn, detaches the
 * view and then returns the object through Despawn.
 */
using UnityEngine;

public abstract class PhotonObj : BaseObj
{
    bool photonSpawned;
    PhotonView photonView;

    public bool PhotonSpawned { get { return photonSpawned; } }
    public PhotonView PhotonView { get { return photonView; } }
    public bool IsMaster { get { return PhotonNetwork.isMasterClient; } }
    public bool NotMaster { get { return !IsMaster; } }

    public void OnPhotonInstantiate(PhotonMessageInfo info)
    {
        photonView = GetComponent<PhotonView>();
        photonSpawned = true;
        OnPhotonSpawn();
    }

    public void PhotonDespawn()
    {
        OnPhotonDespawn();
        // The view id is reset while the view is still referenced; the reference is dropped only
        // afterward.
        photonView.viewID = -1;
        photonView = null;
        photonSpawned = false;
        Despawn();
    }

    protected virtual void OnPhotonSpawn()
    {
        
    }

    protected virtual void OnPhotonDespawn()
    {
        
    }
}
