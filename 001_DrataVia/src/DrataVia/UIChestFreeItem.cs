/*
 * Free chest slot: for bronze chests it shows a countdown from BackendEx while _remain is below 1
 * and the wait has not run out, ticking once a second via Boot.OnSecondTick, and the open button
 * otherwise. Other chest types only use the base behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DrataVia
{
    public class UIChestFreeItem : UIChestItem
    {
        [SerializeField] private GameObject _chestTimer;
        [SerializeField] private Text _chestTimerTxt;

        private void OnEnable()
        {
            // Only bronze chests refresh on enable; OnDisable and OnDestroy remove the tick
            // handler.
            if (_type == ChestsType.bronze)
            {
                OnUpdateRemain();
            }
        }

        private void OnDisable()
        {
            if (_type == ChestsType.bronze)
            {
                Boot.OnSecondTick -= UpdateTimer;
            }
        }

        private void OnDestroy()
        {
            if (_type == ChestsType.bronze)
            {
                Boot.OnSecondTick -= UpdateTimer;
            }
        }

        protected override void Init()
        {
            base.Init();
        }

        protected override void OnUpdateRemain()
        {
            base.OnUpdateRemain();
            if (_remain < 1)
            {
                CheckTimer();
            }
            else
            {
                // With chests remaining no countdown is needed, so the tick is dropped.
                Boot.OnSecondTick -= UpdateTimer;
                _chestTimer.gameObject.SetActive(false);
                _openBtn.gameObject.SetActive(true);
            }
        }

        private void CheckTimer()
        {
            var timeRemain = BackendEx.GetBronzeChestCommercialTimeLeft();
            if (timeRemain.TotalSeconds > 0)
            {
                _chestTimer.SetActive(true);
                _openBtn.gameObject.SetActive(false);
                // D2 pads each part to two digits, so 1 h 5 min 9 s shows 01:05:09; Hours excludes
                // whole days, so 25 hours shows 01.
                _chestTimerTxt.text =
                    $"{timeRemain.Hours:D2}:{timeRemain.Minutes:D2}:{timeRemain.Seconds:D2}";
                // Any earlier handler is removed first, so calling CheckTimer again while the timer is
                // already running keeps a single tick.
                Boot.OnSecondTick -= UpdateTimer;
                Boot.OnSecondTick += UpdateTimer;
            }
            else
            {
                _chestTimer.SetActive(false);
                _openBtn.gameObject.SetActive(true);
            }
        }

        private void UpdateTimer(int second)
        {
            var timeRemain = BackendEx.GetBronzeChestCommercialTimeLeft();
            if (timeRemain.TotalSeconds > 0)
            {
                _chestTimerTxt.text =
                    $"{timeRemain.Hours:D2}:{timeRemain.Minutes:D2}:{timeRemain.Seconds:D2}";
            }
            else
            {
                // Time is up, so the open button replaces the timer; the tick handler stays
                // attached until OnUpdateRemain, OnDisable or OnDestroy removes it.
                _openBtn.gameObject.SetActive(true);
                _chestTimer.gameObject.SetActive(false);
            }
        }
    }
}
