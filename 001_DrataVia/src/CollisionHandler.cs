/*
 * While a collider stays inside this trigger, sets the ship's island torque factor to its island
 * torque speed when that collider is on layer 9 or 16.
 */
using UnityEngine;

public class CollisionHandler : MonoBehaviour
{
    #region [SerializeField]

    [SerializeField] private DrataVia.Ship ship;

    #endregion

    private void OnTriggerStay(Collider col)
    {
        if (ship != null
                && ship.Player != null 
                && ship.Player.IsBot 
                && !PhotonNetwork.isMasterClient)
        {
            // Bot ships on non-master clients switch off their own trigger, but the layer checks
            // below still run in this call.
            GetComponent<Collider>().enabled = false;
        }

        if (col.gameObject.layer == 9)
        {
            ship.islandTorqueFactor = ship.islandTorqueSpeed;
        }
        else if (col.gameObject.layer == 16)
		{
			ship.islandTorqueFactor = ship.islandTorqueSpeed;
		}
    }
}
