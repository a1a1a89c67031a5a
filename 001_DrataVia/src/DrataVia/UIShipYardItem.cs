/*
 * Empty shipyard list item component deriving from BaseUI.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DrataVia {
	public class UIShipYardItem : BaseUI
    {
        #region Methods


        #endregion

    }
}
