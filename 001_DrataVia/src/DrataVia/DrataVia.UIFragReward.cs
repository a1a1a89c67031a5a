/*
 * Shows a signed number popup. Show writes the value, e.g. 5 as "+5" and -3 as "-3". It then
 * activates the animator's object, plays the state hashed once in OnSpawn, and schedules Stop
 * through Boot.WaitTime after hideTimeout. Stop hides the popup again, which is also how it starts
 * out.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DrataVia
{
    public class UIFragReward : BaseUI
    {
        [SerializeField] private Animator animator;
        [SerializeField] private Text value;
        [SerializeField] private string stateName;
        [SerializeField] private float hideTimeout;

        private int stateHash;

        protected override void OnSpawn()
        {
            stateHash = Animator.StringToHash(stateName);
            Stop();
        }

        private void Stop()
        {
            animator.gameObject.SetActive(false);
            animator.StopPlayback();
        }

        public void Show(int val)
        {
            value.text = (val>0?"+":"")+val.ToString();
            animator.gameObject.SetActive(true);
            animator.Play(stateHash);
            
            Boot.WaitTime(hideTimeout, Stop);
        }
    }
}
