using UnityEngine;
using System.Collections;


/// <summary>
/// Back fx chest animation.
/// </summary>
public class BackFxChestAnim : MonoBehaviour
{
    /// <summary>
    /// delegate.
    /// </summary>
    public delegate void FlashStartAnim();
    /// <summary>
    /// Flash start.
    /// </summary>
    public static event FlashStartAnim FlashStartAnimEvent = () => { return; };

    /// <summary>
    /// Seconds StartFase1 waits before triggering fase1 on Back.
    /// </summary>
    public float Delay;
    /// <summary>
    /// Back object.
    /// </summary>
    public GameObject Back;
    /// <summary>
    /// flash1.
    /// </summary>
    public Animator flash1;
    /// <summary>
    /// flash2.
    /// </summary>
    public Animator flash2;

    private int FlashID;
    private int FaseBackAnim1;
    private int FaseBackAnim2;

    /// <summary>
    /// Flash start animation event.
    /// </summary>
    public static void FlashStartAnimEventCall()
    {
        // The event is static, so one call flashes every instance that has subscribed in Start.
        if (FlashStartAnimEvent != null)
            FlashStartAnimEvent();
    }

    /// <summary>
    /// Start animation.
    /// </summary>
    public void StartFase1() {
        StartCoroutine(Fase1Delay());
    }

    /// <summary>
    /// Start phase 2 animation.
    /// </summary>
    public void StartFase2() {
        this.Back.GetComponent<Animator>().SetTrigger("fase2");
    }

    private IEnumerator Fase1Delay() {
        yield return new WaitForSeconds(Delay);
        Animator backAnim = Back.GetComponent<Animator>();
        // Checked after the wait because Back may have been deactivated meanwhile.
        if (backAnim.gameObject.activeSelf) {
            backAnim.SetTrigger("fase1");
        }
    }

    private void FlashStart() {
        flash1.SetTrigger(FlashID);
        flash2.SetTrigger(FlashID);
    }

    private void Start() {
        // FlashStart uses FlashID, so the hash must be set before subscribing.
        FlashID = Animator.StringToHash("Flash");
        FaseBackAnim1 = Animator.StringToHash("fase1");
        FlashStartAnimEvent += FlashStart;
    }

    /// <summary>
    /// The event is static; without this it would keep calling a destroyed instance.
    /// </summary>
    private void OnDestroy() {
        FlashStartAnimEvent -= FlashStart;
    }
}
