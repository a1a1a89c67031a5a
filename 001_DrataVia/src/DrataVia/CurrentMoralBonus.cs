/*
 * Holds inspector references to a multiplier text and a border image, with no behavior of its own.
 */
using UnityEngine.UI;

namespace DrataVia
{
    public class CurrentMoralBonus : BaseBehaviour
    {
        public Text currentMultValue;
        public Image Border;
    }
}
