using UnityEngine;

namespace DrataVia {
    /// <summary>
    /// Reason for a disconnect, separating technical drops from disconnects caused by a normal
    /// match finish.
    /// </summary>
    public enum TypeDisconnect {
        Undefined,
        Technical,
        Finish5x5Game,// дисконект который произошел в результате честного финиша 5х5 рейтинговой игры
        FinishGame // дисконект который произошел в результате любого честного финиша игры
    }
}
