/*
 * Login form. Init clears the error text, binds the login tapper, enables the view, and fires
 * OnLogin at once if both fields already hold text. A click runs the same emptiness check and
 * shows an error instead if either field is empty. Subscribers read Login and Password after
 * OnLogin fires.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace DrataVia
{
    public class UILogin : BaseUIBehaviour
    {
        [SerializeField] private InputField inputLogin;
        [SerializeField] private InputField inputPassword;
        [SerializeField] private Tapper tapLogin;
        [SerializeField] private Text textError;

        #region public

        /// <summary>
        /// The empty initializer lets OnLogin() be called without a null check.
        /// </summary>
        public event Action OnLogin = () => { };

        public string Login
        {
            get { return inputLogin.text; }
        }

        public string Password
        {
            get { return inputPassword.text; }
        }

        public void SetError(string err)
        {
            textError.text = err;
        }

        public void Init()
        {
            SetError(string.Empty);
            App.UIManager.Bind(tapLogin, UIEnums.UILogin_OnClick, OnClick);
            Enable();
            // Prefilled credentials skip the click and log in straight away.
            if (!string.IsNullOrEmpty(inputLogin.text) && !string.IsNullOrEmpty(inputPassword.text))
            {
                OnLogin();
            }
        }

        #endregion

        #region private

        private void OnClick()
        {
            if (string.IsNullOrEmpty(inputLogin.text) || string.IsNullOrEmpty(inputPassword.text))
            {
                SetError("Login or Password is empty");
                return;
            }

            OnLogin();
        }

        #endregion
    }
}
