using UnityEngine;
using UnityEngine.UI;
using Warship.Rest.Contracts.Responses.Shipyard;

namespace DrataVia {
	/// <summary>
	/// Empty subclass; it only gives a shipyard list entry its own BaseUI type.
	/// </summary>
	public class UIShipYardItem : BaseUI
    {
        #region Methods


        #endregion

    }
}
