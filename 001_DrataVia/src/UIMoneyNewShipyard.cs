/*
 * Shipyard version of UIMoney: it spawns on enable and despawns on disable, but only once player
 * data exists. The money button opens the bank using bind id 1. RefreshAmounts writes silver, gold
 * and points into PlayerData before showing them again.
 */
using DrataVia;

public class UIMoneyNewShipyard : UIMoney
{
    private void OnEnable()
    {
        if (App.Backend.PlayerData == null) return;
        OnSpawn();
    }

    protected override void ButtonBinding()
    {
        App.UIManager.Bind(_btn, UIEnums.UIMoney_btn, App.UI.ShowBank, 1);
    }

    protected override void ButtonUnBinding()
    {
        App.UIManager.UnBind(UIEnums.UIMoney_btn, 1);
    }

    private void OnDisable()
    {
        if (App.Backend.PlayerData == null) return;
        OnDespawn();
    }

    /// <summary>
    /// The ruby argument is stored under "money/point".
    /// </summary>
    public void RefreshAmounts(int gold, int silver, int ruby)
    {
        App.Backend.PlayerData.Update("money/silver", silver);
        App.Backend.PlayerData.Update("money/gold", gold);
        App.Backend.PlayerData.Update("money/point", ruby);
        InitValues(gold, silver, ruby);
    }
}
