/*
 * UI binding contract tying Buttons and Toggles to a key atom and an int id, each bind with an
 * optional predicate and a waitHandle flag defaulting to true; UnBind removes by atom and id, and
 * GetButtonTransform finds a bound button's RectTransform.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace DrataVia {
    public interface IUIManager<LocicAtom> where LocicAtom : struct {
        /// <summary>
        /// Subscribers receive the UIEnums and id pair as a ComplexKey and return a bool.
        /// </summary>
        event Func<ComplexKey<UIEnums, int>, bool> BeforeClick;

        void Bind(Button button, LocicAtom atom, UnityAction action, int id = 0, Func<bool> predicate = null, bool waitHandle = true);
        void Bind(Button button, UIEnums atom, Action<ComplexKey<UIEnums,int>> action, int id = 0, Func<bool> predicate = null, bool waitHandle = true);
        void Bind(Toggle toggle, UIEnums atom, Action<ComplexKey<UIEnums, int>> action, int id = 0, Func<bool> predicate = null, bool waitHandle = true);
        void UnBind(LocicAtom atom, int id = 0);
        RectTransform GetButtonTransform(UIEnums activeButton, int id = 0);
    }
}
