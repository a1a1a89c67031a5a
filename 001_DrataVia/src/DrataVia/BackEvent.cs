/*
 * Polls the Escape key once per frame in a coroutine started by Initialize and turns each key
 * release into a Back event. If no Back handler sets the shared flag, or the tutorial is active,
 * it raises NotHandled instead.
 */
#region Импорты

using System;
using System.Collections;

using UnityEngine;

#endregion

namespace DrataVia
{
    public class BackEvent : IBackEvent
    {
        #region Поля

        private readonly ICoroutine _coroutine = null;
        private FlagEventArgs _flagevent = new FlagEventArgs();

        #endregion

        #region События и обработчики событий

        public event EventHandler<FlagEventArgs> Back;
        public event EventHandler NotHandled;

        #endregion

        #region Конструкторы

        public BackEvent(ICoroutine coroutine)
        {
            _coroutine = coroutine;
        }

        #endregion

        #region Методы

        public void Initialize()
        {
            _coroutine.StartCoroutine(HandleBackButton());
        }

        private IEnumerator HandleBackButton()
        {
            while (true)
            {
                // The flag is reset every frame, so a flag set during an earlier press cannot
                // suppress NotHandled for this one.
                _flagevent.flag = false;
                if (Input.GetKeyUp(KeyCode.Escape))
                {
                    // While the tutorial is active Back is never raised, so the flag stays false
                    // and NotHandled fires.
                    if (!App.TutorialHandler.IsActive)
                        EventHandlerExtensions.SafeRevertRaise(Back, this, _flagevent);
                    if (!_flagevent.flag)
                    {
                        EventHandlerExtensions.SafeRaise(NotHandled, this, EventArgs.Empty);
                    }
                }
                yield return null;
            }
        }
        #endregion
    }
}
