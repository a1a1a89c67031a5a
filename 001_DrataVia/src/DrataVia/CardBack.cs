/*
 * Pairs a card-back type with its sprite; serializable so Unity can store and edit instances as
 * inspector fields.
 */
using UnityEngine;

namespace DrataVia
{
    [System.Serializable]
    public class CardBack
    {
        public enum CardType
        {
            Generic,
            Dutch,
            Halloween
        }

        public CardType Type;
        public Sprite CardSprite;

        public CardBack(CardType type, Sprite sprite)
        {
            Type = type;
            CardSprite = sprite;
        }
    }
}
