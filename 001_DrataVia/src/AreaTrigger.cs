/*
 * When the local player's ship enters this trigger, or RayCastTrigger is called, it raises the
 * TutorArea event and deactivates itself. Only the trigger path also enables activatedCollider.
 */
using DrataVia;
using UnityEngine;

public class AreaTrigger : MonoBehaviour 
{
	[SerializeField]
    public bool isRaycastTarget = false;
	[SerializeField]
	public GameObject activatedCollider;

    void OnTriggerEnter(Collider other)
    {
        Ship shipObj = other.gameObject.GetComponent<Ship>();
		// Colliders without a Ship, and ships other than the local player's, are ignored.
		if (shipObj != null && App.PlayersHolder.SelfShip == shipObj) {

			DeactivateAndSend();
			if (activatedCollider != null) {
				activatedCollider.SetActive (true);
			}
		}
    }

    public void RayCastTrigger()
    {
        DeactivateAndSend();
    }

    private void DeactivateAndSend()
    {
        App.EventsManager.Raise(EventLogic.TutorArea);
        // Unity sends no trigger messages to an inactive object, so the event is raised once per
        // activation.
        gameObject.SetActive(false);
    }
}
