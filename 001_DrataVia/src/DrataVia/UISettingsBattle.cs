/*
 * In-battle settings panel that applies sound, music, sensitivity, water quality and control-mode
 * changes as the player edits them, and reports one analytics summary each time it is opened.
 * OnSpawn wires the buttons and value listeners once. OnShow seeds the changes dictionary with
 * each setting's current value, loads the controls and attaches an input-mode listener. Every edit
 * goes through SettingChanged, which records the new value against that seed. OnHide sends the
 * dictionary and detaches the listener that OnShow attached.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DrataVia {
    public class UISettingsBattle : BaseUICloseable {
        [SerializeField] private Button leave  = null;
        [SerializeField] private Button close  = null;
        [SerializeField] private Button freeSpace  = null;
        [SerializeField] private Slider sliderSounds = null;
        [SerializeField] private Slider sliderMusic = null;
        [SerializeField] private Slider sliderSens = null;
        [SerializeField] private Toggle goodWater = null;

        /// <summary>
        /// Keyed by setting. Each entry holds the value captured in OnShow and, once edited, the
        /// latest new value. It is rebuilt on every show, so one summary covers one opening of the
        /// panel.
        /// </summary>
        private Dictionary<AnalyticsData.SettingType, AnalyticsData.SettingChange> changes = new Dictionary<AnalyticsData.SettingType, AnalyticsData.SettingChange>();

        /// <summary>
        /// True only while OnShow writes current values into the sliders. The slider listeners
        /// check it, so loading does not re-apply volumes or record a change.
        /// </summary>
        bool showing;

        /// <summary>
        /// OnSpawn reads elements 0 to 2, and SelectControl indexes this array with the same index
        /// as _selections, so it needs at least as many entries as _selections.
        /// </summary>
        [SerializeField] private Button[] _btnControl = null;
        [SerializeField] private Transform[] _selections = null;

        protected override void OnSpawn() {
            App.UIManager.Bind(leave,  UIEnums.UISettingsBattle_leave, ()=> {
                App.EventsManager.Raise(EventLogic.ExitFromBattle);
            });
           
            
            App.UIManager.Bind(close,  UIEnums.UISettingsBattle_close,  Hide);
            App.UIManager.Bind(freeSpace,  UIEnums.UISettingsBattle_freeSpace,  Hide);


            // Buttons 0, 1 and 2 select Classic, Hybrid and Steering. SelectControl compares array
            // indices with the enum's integer value, so highlighting lines up only if the arrays
            // follow that numeric order.
            App.UIManager.Bind(_btnControl[0], UIEnums.UISettingsMenu_btnSelClassic, ()=>SelectControl(TypeControl.Classic));
            App.UIManager.Bind(_btnControl[1], UIEnums.UISettingsMenu_btnSelHybrid, ()=>SelectControl(TypeControl.Hybrid));
            App.UIManager.Bind(_btnControl[2], UIEnums.UISettingsMenu_btnSelSteering, ()=>SelectControl(TypeControl.Steering));
            
            // Each slider listener reads the slider's value, applies it and records it as a
            // string. While showing is set, it does nothing.
            sliderSounds.onValueChanged.AddListener((float val)=> {
                if (!showing) {
                    App.AudioManager.SetSoundVolume(sliderSounds.value);
                    SettingChanged(AnalyticsData.SettingType.SoundVolume, sliderSounds.value.ToString());
                }
            });
            sliderMusic.onValueChanged.AddListener((float val)=> {
                if (!showing) {
                    App.AudioManager.SetMusicVolume(sliderMusic.value);    
                    SettingChanged(AnalyticsData.SettingType.MusicVolume, sliderMusic.value.ToString());
                }
            });
            sliderSens.onValueChanged.AddListener((float val)=> {
                if (!showing) {
                    Settings.Inst.Sensitivity.SetFloat(sliderSens.value);
                    SettingChanged(AnalyticsData.SettingType.Sensitivity, sliderSens.value.ToString());
                }
            });
            
            // The toggle listener saves the flag, passes it to WaterChooser and records it. It has
            // no showing guard.
            goodWater.onValueChanged.AddListener((bool val)=> {
                Settings.Inst.GoodWater.SetBool(val);
                WaterChooser.GoodWater = val;
                SettingChanged(AnalyticsData.SettingType.GoodWater, val.ToString());
            });
        }
        /// <summary>
        /// Syncs the toggle to the stored flag whenever the panel becomes active. If this changes
        /// isOn, the toggle listener above runs.
        /// </summary>
        void OnEnable() {
            goodWater.isOn = Settings.Inst.GoodWater.Bool;
        }
        /// <summary>
        /// Shows only the selection marker whose index equals typeControl's integer value and locks
        /// that button, leaving the others clickable. For example, a value of 1 shows marker 1 and
        /// disables button 1. With init true the mode is recorded but CurrentInput is not
        /// reassigned.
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
        /// Clears and reseeds the old values before anything calls SettingChanged. Without these
        /// keys, SettingChanged would only log errors.
        /// </summary>
        protected override void OnShow() {
            changes.Clear();
            changes.Add(AnalyticsData.SettingType.Control, new AnalyticsData.SettingChange {OldValue = App.BattleInput.CurrentInput.ToString()});
            changes.Add(AnalyticsData.SettingType.SoundVolume, new AnalyticsData.SettingChange {OldValue = App.AudioManager.SoundVolume.ToString()});
            changes.Add(AnalyticsData.SettingType.MusicVolume, new AnalyticsData.SettingChange {OldValue = App.AudioManager.MusicVolume.ToString()});            
            changes.Add(AnalyticsData.SettingType.Sensitivity, new AnalyticsData.SettingChange {OldValue = Settings.Inst.Sensitivity.Float.ToString()});
            changes.Add(AnalyticsData.SettingType.GoodWater, new AnalyticsData.SettingChange {OldValue = Settings.Inst.GoodWater.Bool.ToString()});
            
            // Records the current mode as its own new value, so an unchanged mode reports the same
            // old and new value.
            SelectControl(App.BattleInput.CurrentInput,true);
            showing = true;
            sliderSounds.value = App.AudioManager.SoundVolume;
            sliderMusic.value = App.AudioManager.MusicVolume;
            sliderSens.value = Settings.Inst.Sensitivity.Float;
            showing = false;
            
            // Paired with the removal in OnHide. Without that removal, each reopening would add
            // another handler and send duplicate events.
            App.BattleInput.InputModeChanged += OnInputModeChanged;
        }
        protected override void OnHide() {
            SendAnalytics(changes);
            
            App.BattleInput.InputModeChanged -= OnInputModeChanged;
        }

        /// <summary>
        /// Sends one event per input-mode switch. Object1 is logged as the start mode and Object2
        /// as the finish mode, tagged with the battle screen.
        /// </summary>
        private void OnInputModeChanged(object sender, EventArgsGeneric<TypeControl, TypeControl> e) {
            var eventName = "control_mode_change";
            var eventData = new Dictionary<string, object> {
                {"control_mode_start", e.Object1.ToString()},
                {"control_mode_finish", e.Object2.ToString()},
                {"screen", "battle"}
            };
        
            AnalyticsData.Event(eventName, eventData);
        }
        /// <summary>
        /// Updates only entries seeded in OnShow. A setting without an old value is not added; it
        /// is logged as an error instead.
        /// </summary>
        private void SettingChanged(AnalyticsData.SettingType settingType, string settingValue) {
            if (changes.ContainsKey(settingType))
                changes[settingType].NewValue = settingValue;
            else
                Debug.LogError("Old value of setting "+settingType+" is not in the changes dictionary, check init!");
        }
        
        /// <summary>
        /// Skips null or empty input. After an OnShow the dictionary holds five entries, which are
        /// reported under the Battle label.
        /// </summary>
        private void SendAnalytics(Dictionary<AnalyticsData.SettingType, AnalyticsData.SettingChange> settingChanges)
        {
            if (settingChanges != null && settingChanges.Count > 0)
                AnalyticsData.SettingsChanged(settingChanges, "Battle");
        }
    }
}
