/*
 * Profile window that shows the player's statistics, id and a Google account toggle, and lets the
 * player change their name. OnSpawn binds the four buttons and hooks the account label to language
 * changes; OnShow refreshes stats, labels and the account label each time the window opens. The
 * account button either signs out and clears the saved Google flag, or sets the flag and
 * reinitializes the backend, logging a connect analytics event once that finishes. A successful
 * name change raises PlayerStatsUpdate, which UIPlayerHeader also listens to for its redraw.
 */
using UnityEngine;
using UnityEngine.UI;
using Common.Models.Results;
using Warship.Models.State;
using DrataVia;

public class UIPlayerStats : BaseUICloseable
{
    #region Serialized fields
    [SerializeField] private Button btnBack;
    [SerializeField] private Button btnClose;
    [SerializeField] private Text textName;
    [SerializeField] private Image iconRank;
    [SerializeField] private LocText textRank;
    [SerializeField] private Text textPoints;
    [SerializeField] private Text textWins;
    [SerializeField] private Text textKills;
    [SerializeField] private Text textDamage;
    [SerializeField] private Text textBattles;
    [SerializeField] private Text textAccuracy;
    [SerializeField] private Button _btnAccount;
    [SerializeField] private Text _textAccount;
    [SerializeField] private Button btnCopyPlayerId;
    [SerializeField] private Text textCopyPlayerId;
    [SerializeField] private Text textPlayerId;
    [SerializeField] private Text textPlayerIdLabel;
    #endregion

    #region Unity lifecycle
    protected override void OnSpawn()
    {
	    App.UIManager.Bind(btnBack, UIEnums.UIPlayerStats_BtnBack, App.UI.HideProfile);
	    App.UIManager.Bind(btnClose, UIEnums.UIPlayerStats_BtnClose, App.UI.HideProfile);
        App.UIManager.Bind(_btnAccount, UIEnums.UIPlayerStats_Account, OnAccountClick);
        App.UIManager.Bind(btnCopyPlayerId, UIEnums.UIPlayerStats_BtnCopyPlayerId, OnBtnCopyPlayerId);
        
        UpdateAccState();
        // The handler is removed before being added, and UpdateAccState removes it once this instance is destroyed.
        Boot.Localization.OnChanged -= UpdateAccState;
        Boot.Localization.OnChanged += UpdateAccState;
    }

    private void UpdateAccState()
    {
        // Unity's overloaded == makes a destroyed component compare equal to null, so a language
        // change that arrives after destruction unhooks this handler instead of writing to
        // destroyed Text.
        if (this == null)
        {
            Boot.Localization.OnChanged -= UpdateAccState;
            return;
        }
        // The saved flag picks the label: signed in shows the unsubscribe text, otherwise the
        // subscribe text.
        if (Settings.Inst.IsGoogleAuth.Bool)
        {
            _textAccount.text = Boot.Localization.Get("player_profile_btn_account_unsubscribe");
        }
        else
        {
            _textAccount.text = Boot.Localization.Get("player_profile_btn_account_subscribe");
        }
    }

    public void UpdateName(string s)
    {
        // Empty names and names longer than 20 characters are dropped silently. A null name is not
        // equal to string.Empty, so it reaches Length and throws.
        if (s == string.Empty || s.Length > 20) return;
        // The callback raises PlayerStatsUpdate without inspecting the result, so listeners redraw
        // from backend data once the call completes.
        App.Backend.Actions.ChangeName(App.Backend.PlayerData, s, (ITransactionResult result) =>
            {
                App.EventsManager.Raise(EventLogic.PlayerStatsUpdate);
            }
        );
    }

    private void OnAccountClick()
    {
        if (Settings.Inst.IsGoogleAuth.Bool)
        {
            // The flag is cleared and saved right after sign-out, so the next label refresh shows
            // the subscribe text.
            App.Backend.SignOut();
            Settings.Inst.IsGoogleAuth.SetBool(false);
            Settings.Inst.IsGoogleAuth.Save();
            UpdateAccState();
            AnalyticsData.Event("social_connect", new System.Collections.Generic.Dictionary<string, object>()
            {
                {"social_name", "google"},
                {"action", "disconnect"}
            });
            return;
        }

        // The flag and label change at once, before reinitialization completes.
        Settings.Inst.IsGoogleAuth.SetBool(true);
        Settings.Inst.IsGoogleAuth.Save();
        UpdateAccState();
        
        // Subscribing before ReInitialize lets a completion that happens during the call still
        // reach the handler. The handler removes itself on its first call.
        App.Backend.ReInitialized += OnReInitialized;
        App.Backend.ReInitialize();
    }

    private void OnReInitialized(object sender, System.EventArgs e)
    {
        Debug.Log("%%%%%%%%%%%%%%%%%%%%%%  REINITED");
        App.Backend.ReInitialized -= OnReInitialized;
        AnalyticsData.Event("social_connect", new System.Collections.Generic.Dictionary<string, object>()
        {
            {"social_name", "google"},
            {"action", "connect"}
        });
        UpdateAccState();
    }

    protected override void OnShow()
    {
        UpdateStats();
        // UpdateAccount always writes the unsubscribe text, so UpdateAccState must run after it to
        // restore the label that matches the flag.
        UpdateAccount();
        UpdateAccState();
    }
    
    private void UpdateAccount()
    {
        _textAccount.text = Boot.Localization.Get("player_profile_btn_account_unsubscribe");
        textPlayerIdLabel.text = Boot.Localization.Get("player_profile_player_id");
        textCopyPlayerId.text = Boot.Localization.Get("player_profile_btn_copy_player_id");
    }
    
    private void UpdateStats()
    {
        Statistics stats = App.Backend.PlayerData.Player.Statistics;
        string nameStr = App.Backend.PlayerData.Player.Name;
        textName.text = nameStr;
        // The name is also written into the InputField on the same object, so editing starts from
        // the current name; this assumes such a component is present.
        var inputField = textName.gameObject.GetComponent<InputField>();
        inputField.textComponent.text = nameStr;
        inputField.text = nameStr;
        textPlayerId.text = App.Backend.PlayerData.Player.Id;
        iconRank.sprite = App.ViewData.RankIcon(App.Backend.PlayerLevel);
        // PlayerLevel is zero-based and displayed plus one.
        textRank.SetTags((App.Backend.PlayerLevel + 1).ToString());
        textWins.text = stats.Wins.ToString();
        textKills.text = stats.Kills.ToString();
        textDamage.text = stats.Damage.ToString();
        textBattles.text = stats.Battles.ToString();
        textAccuracy.text = App.Match.PlayerAccuracy.Accuracy + "%";
        int currentPoints = App.Backend.PlayerData.Player.Experience;
        int indLevel = App.Backend.PlayerLevel+1;
        // On the last level there is no next threshold, so only the current points are shown. For
        // example, with 5 levels and PlayerLevel 4, index 5 is out of range and the text is just
        // the experience; otherwise it reads like "120/250".
        if (indLevel >= App.Backend.Levels.Count)
        {
            textPoints.text = currentPoints.ToString();
            return;
        }
        int maxPoints = App.Backend.Levels[indLevel].Exp;
        textPoints.text = string.Format("{0}/{1}", currentPoints, maxPoints);
    }
    

    private void OnBtnCopyPlayerId()
    {
        // Writes the id to the system clipboard; the log then reads the clipboard back to show
        // both values.
        GUIUtility.systemCopyBuffer = App.Backend.PlayerData.Player.Id;
        Debug.Log("PlayerId probably have been copied to the buffer. playerId = " + App.Backend.PlayerData.Player.Id + ", buffer = " + GUIUtility.systemCopyBuffer);
        App.UI.DialogWindow.ShowMessage(Boot.Localization.Get("player_profile_player_id_copied_message"));
    }
    #endregion
}
