/*
 * Main-menu settings panel that applies audio, sensitivity, water quality, graphics level,
 * language and control-mode changes as they are made, and reports one analytics summary per
 * opening. OnSpawn wires the buttons, listeners and level and flag lists once. OnShow seeds the
 * changes dictionary with current values, loads the controls and attaches the language and
 * input-mode handlers. OnHide sends the summary under the main menu label and detaches both
 * handlers. The graphics slider is wired separately in OnEnable and OnDisable, so its listener
 * exists only while the panel is active. Graphics changes go straight to App and are not recorded
 * in the changes dictionary.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace DrataVia {

    public class UISettingsMenu : BaseUICloseable {
        [SerializeField] private Button btnBack = null;
        [SerializeField] private Button btnClose = null;
        [SerializeField] private Slider sliderSounds = null;
        [SerializeField] private Slider sliderMusic = null;
        [SerializeField] private Slider sliderSens = null;
        [SerializeField] private Slider graphicSettings = null;
        /// <summary>
        /// Filled in OnSpawn from boxLevels' child toggles. A toggle's position in this list is the
        /// graphics level it selects, and OnShow indexes it with App.GraphicsLevel.
        /// </summary>
        private List<Toggle> levels = new List<Toggle>();
        /// <summary>
        /// Filled in OnSpawn from boxFlags' children. Flags for languages the localization lacks
        /// are hidden but remain in the list.
        /// </summary>
        private List<UILangFlag> flags = new List<UILangFlag>();
        [SerializeField] private Toggler boxLevels = null;
        [SerializeField] private Toggler boxFlags = null;
        [SerializeField] private Toggle goodWater = null;
        [SerializeField] private Button playGames = null;
        [SerializeField] private Button rateGame = null;
        [SerializeField] private Button privacy = null;
        
        [SerializeField] private Button fb = null;
        [SerializeField] private Button vk = null;
        
        [SerializeField] private Text version = null;

        /// <summary>
        /// Same scheme as the battle panel, plus a Language entry. It is reseeded in OnShow and
        /// sent in OnHide.
        /// </summary>
        private Dictionary<AnalyticsData.SettingType, AnalyticsData.SettingChange> changes = new Dictionary<AnalyticsData.SettingType, AnalyticsData.SettingChange>();

        [SerializeField] private Button[] _btnControl = null;
        [SerializeField] private Transform[] _selections = null;

        /// <summary>
        /// The level is the one App applies at start (Settings.GraphicsLevel); it is applied before the
        /// slider is set.
        /// </summary>
        void OnEnable() {
            goodWater.isOn = Settings.Inst.GoodWater.Bool;
            int graphic = App.GraphicsLevel;
            QualitySettings.SetQualityLevel(graphic);
            graphicSettings.value = graphic;
            
            // Attached after the slider is set, so the initial assignment does not call
            // SetGraphicsLevel. It is removed in OnDisable, so re-enabling adds no second
            // listener.
            graphicSettings.onValueChanged.AddListener(ChangeGraphic);
        }

        /// <summary>
        /// The cast to int truncates toward zero: a value of 2 gives level 2, and a fractional 2.6
        /// would also give 2.
        /// </summary>
        private void ChangeGraphic(float arg0) {
            App.SetGraphicsLevel((int)arg0);
        }

        /// <summary>
        /// Calls the base handler first, then detaches the graphics listener added in OnEnable.
        /// </summary>
        public override void OnDisable() {
            base.OnDisable();
            graphicSettings.onValueChanged.RemoveListener(ChangeGraphic);
        }

        protected override void OnSpawn() {
            App.UIManager.Bind(btnBack, UIEnums.UISettingsMenu_btnBack, Hide);
            App.UIManager.Bind(btnClose, UIEnums.UISettingsMenu_btnClose, Hide);
        
            
            // These buttons use the same index order that SelectControl compares against
            // TypeControl's integer values.
            App.UIManager.Bind(_btnControl[0], UIEnums.UISettingsMenu_btnSelClassic, ()=>SelectControl(TypeControl.Classic), 1);
            App.UIManager.Bind(_btnControl[1], UIEnums.UISettingsMenu_btnSelHybrid, ()=>SelectControl(TypeControl.Hybrid), 1);
            App.UIManager.Bind(_btnControl[2], UIEnums.UISettingsMenu_btnSelSteering, ()=>SelectControl(TypeControl.Steering), 1);
            
            // Named handlers attached once. Unlike the battle panel, nothing suppresses them while
            // OnShow loads values.
            sliderSounds.onValueChanged.AddListener(SetSoundVolume);
            sliderMusic.onValueChanged.AddListener(SetMusicVolume);
            sliderSens.onValueChanged.AddListener(SetSensivity);
            goodWater.onValueChanged.AddListener(SetWaterQuality);

            // Collects toggles and flags in hierarchy order. The order of levels defines the
            // graphics indices used below and in OnShow.
            boxLevels.GetComponentsInChildren(levels);
            boxFlags.GetComponentsInChildren(flags);
            foreach (UILangFlag flag in flags) {
                flag.gameObject.SetActive(Boot.Localization.HasLanguage(flag.Language));
            }
        
            // IndexOf maps the chosen toggle to its list position. A toggle that is not in the
            // list would give -1.
            boxLevels.OnChanged += selected => App.SetGraphicsLevel(levels.IndexOf(selected));
            playGames.gameObject.SetActive(false);

            App.UIManager.Bind(rateGame, UIEnums.UISettingsMenu_rateGame, App.OpenStoreAppPage);
            
            // The privacy page address is looked up in the localization table under
            // gdpr_link_href.
            App.UIManager.Bind(privacy, UIEnums.UISettingsMenu_privacy, ()=>Application.OpenURL(Boot.Localization.Get("gdpr_link_href")));
            
            App.UIManager.Bind(fb, UIEnums.UISettingsMenu_fb, ()=>Application.OpenURL("https://www.facebook.com/example-game-page/"));
            
            App.UIManager.Bind(vk, UIEnums.UISettingsMenu_vk, ()=>Application.OpenURL("https://vk.com/examplegamepage"));

            // Shows the build's Application.version string.
            version.text = Application.version;
        }
        /// <summary>
        /// Records the language before switching it through Boot.Localization. This handler is
        /// attached only between OnShow and OnHide.
        /// </summary>
        private void OnBoxFlagsOnOnChanged(Toggle selected) {
            SettingChanged(AnalyticsData.SettingType.Language, selected.GetComponent<UILangFlag>().Language.ToString());
            Boot.Localization.SetLanguage(selected.GetComponent<UILangFlag>().Language);
        }

        /// <summary>
        /// Saves the flag in Settings and WaterChooser, then records it.
        /// </summary>
        private void SetWaterQuality(bool val) {
            Settings.Inst.GoodWater.SetBool(val);
            WaterChooser.GoodWater = val;
            SettingChanged(AnalyticsData.SettingType.GoodWater, val.ToString());
        }

        /// <summary>
        /// The sensitivity, music and sound handlers apply the slider's current value and record
        /// val. When called from onValueChanged, these are the same number.
        /// </summary>
        private void SetSensivity(float val) {
            Settings.Inst.Sensitivity.SetFloat(sliderSens.value);
            SettingChanged(AnalyticsData.SettingType.Sensitivity, val.ToString());
        }

        private void SetMusicVolume(float val) {
            App.AudioManager.SetMusicVolume(sliderMusic.value);
            SettingChanged(AnalyticsData.SettingType.MusicVolume, val.ToString());
        }

        private void SetSoundVolume(float val) {
            App.AudioManager.SetSoundVolume(sliderSounds.value);
            SettingChanged(AnalyticsData.SettingType.SoundVolume, val.ToString());
        }

        /// <summary>
        /// Shows only the marker whose index equals typeControl's integer value and locks that
        /// button. With init true the mode is recorded but CurrentInput is left unchanged.
        /// </summary>
        private void SelectControl(TypeControl typeControl, bool init = false) {
            for (int i = 0; i < _selections.Length; i ++){
                _selections[i].gameObject.SetActive(i==(int)typeControl);
                _btnControl[i].interactable = !(i==(int)typeControl);
            }
            
            SettingChanged(AnalyticsData.SettingType.Control, typeControl.ToString());
            
            if (!init)
                App.BattleInput.CurrentInput = typeControl;
        }

        /// <summary>
        /// Reseeds all six old values before anything can record a new one.
        /// </summary>
        protected override void OnShow() {
            changes.Clear();
            changes.Add(AnalyticsData.SettingType.Control, new AnalyticsData.SettingChange {OldValue = App.BattleInput.CurrentInput.ToString()});
            changes.Add(AnalyticsData.SettingType.SoundVolume, new AnalyticsData.SettingChange {OldValue = App.AudioManager.SoundVolume.ToString()});
            changes.Add(AnalyticsData.SettingType.MusicVolume, new AnalyticsData.SettingChange {OldValue = App.AudioManager.MusicVolume.ToString()});           
            changes.Add(AnalyticsData.SettingType.Sensitivity, new AnalyticsData.SettingChange {OldValue = Settings.Inst.Sensitivity.Float.ToString()});
            changes.Add(AnalyticsData.SettingType.Language, new AnalyticsData.SettingChange {OldValue = Boot.Localization.Language.ToString()});
            changes.Add(AnalyticsData.SettingType.GoodWater, new AnalyticsData.SettingChange {OldValue = Settings.Inst.GoodWater.Bool.ToString()});
            
            // With init true, records the current mode without reassigning CurrentInput.
            SelectControl(App.BattleInput.CurrentInput,true);
            // Setting Slider.value to a different number raises onValueChanged. These lines can
            // therefore run the Set handlers and record the loaded value as a new value.
            sliderSounds.value = App.AudioManager.SoundVolume;
            sliderMusic.value = App.AudioManager.MusicVolume;
            sliderSens.value = Settings.Inst.Sensitivity.Float;
            // App.GraphicsLevel must be a valid index into levels.
            levels[App.GraphicsLevel].isOn = true;

            // Turns on only the flag of the active language.
            for (int i = 0; i < flags.Count; i++) {
                flags[i].SetOn = flags[i].Language == Boot.Localization.Language;
            }
            // Attached after the flags are set. It is removed in OnHide, so reopening does not
            // stack handlers.
            boxFlags.OnChanged += OnBoxFlagsOnOnChanged;        
            App.BattleInput.InputModeChanged += OnInputModeChanged;
        }

        protected override void OnHide() {
            SendAnalytics(changes);
            
            App.BattleInput.InputModeChanged -= OnInputModeChanged;
            boxFlags.OnChanged -= OnBoxFlagsOnOnChanged;
        }

        /// <summary>
        /// Reports under the MainMenu label and skips null or empty input.
        /// </summary>
        private void SendAnalytics(Dictionary<AnalyticsData.SettingType, AnalyticsData.SettingChange> settingChanges)
        {
            if (settingChanges != null && settingChanges.Count > 0)
                AnalyticsData.SettingsChanged(settingChanges, "MainMenu");
        }
        /// <summary>
        /// Object1 is logged as the start mode and Object2 as the finish mode, tagged with the main
        /// menu screen.
        /// </summary>
        private void OnInputModeChanged(object sender, EventArgsGeneric<TypeControl, TypeControl> e) {
            var eventName = "control_mode_change";
            var eventData = new Dictionary<string, object> {
                {"control_mode_start", e.Object1.ToString()},
                {"control_mode_finish", e.Object2.ToString()},
                {"screen", "main_menu"}
            };
        
            AnalyticsData.Event(eventName, eventData);
        }
        /// <summary>
        /// Updates only entries seeded in OnShow. Any other setting is logged as an error and not
        /// added.
        /// </summary>
        private void SettingChanged(AnalyticsData.SettingType settingType, string settingValue) {
            if (changes.ContainsKey(settingType))
                changes[settingType].NewValue = settingValue;
            else
                Debug.LogError("Old value of setting "+settingType+" is not in the changes dictionary, check init!");
        }
    }
}
