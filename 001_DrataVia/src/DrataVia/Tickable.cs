/*
 * Raises two periodic events from coroutines that Initialize starts through the injected
 * ICoroutine. SecondTick fires about once a second between Start and Stop. CheckMaintance fires
 * once a second for its first 20 seconds whatever the run flag is, and then every 300 seconds
 * while running. When stopped, both loops wait a frame at a time instead of ending, so Start
 * resumes them.
 */
using System;
using System.Collections;
using UnityEngine;

namespace DrataVia
{
    public class Tickable : ITickable
    {
        public event EventHandler SecondTick;
        public event EventHandler CheckMaintance;

        private bool _isRun;
        private readonly ICoroutine _coroutine;

        public Tickable(ICoroutine coroutine)
        {
            _coroutine = coroutine;
        }
        
        public void Initialize()
        {
            _coroutine.StartCoroutine(Tick());
            _coroutine.StartCoroutine(Tick1());
        }

        public void Start()
        {
            _isRun = true;
        }
        
        public void Stop()
        {
            _isRun = false;
        }
        
        private IEnumerator Tick()
        {
            var yieldInstruction = new WaitForSeconds(1f);
            while (true)
            {
                if (_isRun)
                {
                    // The flag is checked before the wait, so a Stop during the wait still lets
                    // that tick be raised.
                    yield return yieldInstruction;
                    SecondTick.SafeRaise(this, EventArgs.Empty);
                }
                else
                {
                    yield return null;
                }
            }
        }
        
        private IEnumerator Tick1()
        {
            for (var i = 0; i < 20; i++)
            {
                yield return new WaitForSeconds(1f);
                CheckMaintance.SafeRaise(this, EventArgs.Empty);
            }

            WaitForSeconds yieldInstruction = new WaitForSeconds(300f);
            while (true)
            {
                if (_isRun)
                {
                    yield return yieldInstruction;
                    CheckMaintance.SafeRaise(this, EventArgs.Empty);
                }
                else
                {
                    yield return null;
                }
            }
        }

        
    }
}
