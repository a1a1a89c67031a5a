/*
 * Acts as Photon's prefab pool, so network instantiation takes objects from Boot.Spawn instead of
 * creating new ones. It records each object so that Destroy and Clear can hand it back.
 */
using System.Collections.Generic;
using UnityEngine;

public class PhotonPrefabPool : BaseObj, IPunPrefabPool
{
    private List<GameObject> objects = new List<GameObject>();

    public GameObject Instantiate(string prefabId, Vector3 position, Quaternion rotation)
    {
        // prefabId is passed on as the spawn name, and the result is typed as PhotonObj.
        PhotonObj obj = Boot.Spawn<PhotonObj>(prefabId);
        obj.transform.SetPositionAndRotation(position, rotation);
        objects.Add(obj.gameObject);
        return obj.gameObject;
    }

    public void Destroy(GameObject gameObject)
    {
        int idx = objects.IndexOf(gameObject);
        PhotonObj back = gameObject.GetComponent<PhotonObj>();
        // For an object this pool did not record, IndexOf gives -1 and RemoveAt throws.
        objects.RemoveAt(idx);
        back.PhotonDespawn();
    }

    public void Clear()
    {
        // Objects this client owns go through PhotonNetwork.Destroy. The others go through this
        // pool's own Destroy, which removes the entry from the list.
        while (objects.Count > 0)
        {
            // Entries Unity has already destroyed compare equal to null and are simply dropped.
            if (objects[0] == null)
            {
                objects.RemoveAt(0);
                continue;
            }

            PhotonView view = objects[0].GetComponentInChildren<PhotonView>();

            if (view != null && view.isMine)
            {
                PhotonNetwork.Destroy(objects[0]);
            }
            else
            {
                Destroy(objects[0]);
            }
        }
    }
}
