using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace ExitGames.UtilityScripts
{
    /// <summary>
    /// Used on Text elements, when mouse hovers over a Button. This changes the color of the Text element
    /// </summary>
    [RequireComponent(typeof(Text))]
    public class TextButtonTransition : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public Color NormalColor = Color.white;
        public Color HoverColor = Color.black;

        private Text _text;

        /// <summary>
        /// RequireComponent ensures a Text on this object, so _text is set after Awake.
        /// </summary>
        public void Awake()
        {
            _text = GetComponent<Text>();
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            _text.color = HoverColor;
        }

        /// <summary>
        /// Exit always restores NormalColor, whatever colour the text had before hovering.
        /// </summary>
        public void OnPointerExit(PointerEventData eventData)
        {
            _text.color = NormalColor;
        }
    }
}
