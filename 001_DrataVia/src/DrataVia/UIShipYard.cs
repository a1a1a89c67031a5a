/*
 * Empty shipyard UI component with no members beyond BaseUI.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DrataVia {
	public class UIShipYard : BaseUI
    {
        #region Methods        
   
        #endregion
    }
}
