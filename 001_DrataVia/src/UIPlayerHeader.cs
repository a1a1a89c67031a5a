/*
 * Header panel showing the player's name, level, rank icon, experience and progress towards the
 * next level. OnSpawn caches the localization, subscribes to language changes and to seven game
 * events that all redraw the panel, binds the profile tap and then draws once. OnDestroy removes
 * every one of those subscriptions and the binding. UpdateLocalization caches the level label in
 * _levelLoc for UpdatePlayerPanel to reuse, which is why it runs first at spawn.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using DrataVia;

public class UIPlayerHeader : BaseUI
{
    #region Public fields
    public Text playerName;
    public Text rank;
    public Image rankicon;
    public Text experience;
    public Tapper showProfile;
    #endregion

    #region Serialized fields
    [SerializeField]
    private UIProgressBarMove progressBar;
    #endregion

    #region Private fields
    /// <summary>
    /// Kept so OnDestroy unsubscribes from the same instance it subscribed to; the null check there
    /// covers the case where OnSpawn never ran.
    /// </summary>
    private Localization _localization;
    private string _levelLoc;
    #endregion

    #region Overrides of UIBehaviour
    protected override void OnSpawn()
    {
        base.OnSpawn();
        
        _localization = Boot.Localization;
        _localization.OnChanged += UpdateLocalization;
        
        App.EventsManager.Subscribe(EventLogic.ExitFromBattle, RefreshOnEvent);
        App.EventsManager.Subscribe(EventLogic.ExitFromBattleByGameClose, RefreshOnEvent);
        App.EventsManager.Subscribe(EventLogic.ExitFromStuckRoom, RefreshOnEvent);
        App.EventsManager.Subscribe(EventLogic.NewLevel, RefreshOnEvent);
        App.EventsManager.Subscribe(EventLogic.InMenu, RefreshOnEvent);
        App.EventsManager.Subscribe(EventLogic.CollectReward, RefreshOnEvent);
        App.EventsManager.Subscribe(EventLogic.PlayerStatsUpdate, RefreshOnEvent);
	    
        App.UIManager.Bind(showProfile, UIEnums.UIPlayerHeader_ShowProfile, App.UI.ShowProfile);
        UpdateLocalization();
        UpdatePlayerPanel();
    }
    #endregion
    #region Private methods

    /// <summary>
    /// The event arguments are ignored; every subscribed event leads to the same full redraw.
    /// </summary>
    private void RefreshOnEvent(object sender, EventArgsGeneric<object[]> e)
    {
        UpdatePlayerPanel();
    }

    private void OnDestroy()
    {
        if (_localization != null)
        {
            _localization.OnChanged -= UpdateLocalization;
        }
        App.EventsManager.UnSubscribe(EventLogic.ExitFromBattle, RefreshOnEvent);
        App.EventsManager.UnSubscribe(EventLogic.ExitFromBattleByGameClose, RefreshOnEvent);
        App.EventsManager.UnSubscribe(EventLogic.ExitFromStuckRoom, RefreshOnEvent);
        App.EventsManager.UnSubscribe(EventLogic.NewLevel, RefreshOnEvent);
        App.EventsManager.UnSubscribe(EventLogic.InMenu, RefreshOnEvent);
        App.EventsManager.UnSubscribe(EventLogic.CollectReward, RefreshOnEvent);
        App.EventsManager.UnSubscribe(EventLogic.PlayerStatsUpdate, RefreshOnEvent);
        
        App.UIManager.UnBind(UIEnums.UIPlayerHeader_ShowProfile);
    }

    
    private void UpdateLocalization()
    {
        _levelLoc = _localization.Get("main_header_level");
        // PlayerLevel is zero-based and is shown plus one, so level 0 displays as 1.
        int val = App.Backend.PlayerLevel + 1;
        rank.text = $"{_levelLoc} {val}";
    }
    
    /// <summary>
    /// Progress within the current level is (experience minus the previous threshold) divided by
    /// (next threshold minus the previous threshold). For example, with PlayerLevel 1,
    /// Levels[1].Exp = 100, Levels[2].Exp = 250 and 175 experience, the text reads " 175/250" and
    /// the bar gets 75 / 150 = 0.5.
    /// </summary>
    public void UpdatePlayerPanel()
    {
        int nextLevelInd = App.Backend.PlayerLevel + 1;
        // At the top level the index is clamped to the last entry, so experience is shown against
        // the last threshold. With an empty Levels list the method returns without touching any
        // field.
        if (nextLevelInd >= App.Backend.Levels.Count)
        {
            if (App.Backend.Levels.Count == 0)
            {
                return;
            }
            nextLevelInd = App.Backend.Levels.Count - 1;
        }
        var experiencePoints = App.Backend.PlayerData.Player.Experience;
        var experienceMax = App.Backend.Levels[nextLevelInd].Exp;
        var prevExperience = 0;
        // Level 0 counts from zero experience, because there is no earlier threshold to subtract.
        if (App.Backend.PlayerLevel != 0)
        {
            prevExperience = App.Backend.Levels[nextLevelInd - 1].Exp;
        }

        rankicon.sprite = App.ViewData.RankIcon(App.Backend.PlayerLevel);
        playerName.text = App.Backend.PlayerName;
        rank.text = $"{_levelLoc} {App.Backend.PlayerLevel + 1}";
        experience.text = $" {experiencePoints}/{experienceMax}";
        // Declared as float so the division at the progress bar is floating-point rather than
        // integer division, which would drop to 0 until the level is complete.
        float respectPoints = experiencePoints - prevExperience;
        var maxRespectPoints = experienceMax - prevExperience;
        if (progressBar != null)
        {
            progressBar.Progress = respectPoints / maxRespectPoints;
        }
    }
    #endregion

}
