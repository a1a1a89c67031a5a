using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace DrataVia.Tests
{
    /// <summary>
    /// The tutorial through App's own TutorialHandler, its real steps and tutorial_config, on the objects App.Init makes.
    /// </summary>
    [Collection("Engine")]
    public class TutorialTests : IDisposable
    {
        private readonly string _data = Path.Combine(Path.GetTempPath(), "t9-" + Guid.NewGuid().ToString("N"));
        private readonly GameServer.GameServer _server = new GameServer.GameServer().Start();

        public TutorialTests()
        {
            Engine.Reset();
            Application.persistentDataPath = _data;
            PlayerPrefs.Reload();
        }

        public void Dispose()
        {
            _server.Dispose();
            Engine.Reset();
            PlayerPrefs.Reload();
            if (Directory.Exists(_data)) Directory.Delete(_data, true);
        }

        /// <summary>
        /// App as the host places it, with Backend started against the server's stand-in; the tutorial window comes as
        /// FinishInit's LateLoadBattle makes it. Returns App's tutorial handler, initialized as FinishInit does.
        /// </summary>
        private TutorialHandler StartApp()
        {
            TestGame.StartApp(_server);
            App.UI.LateLoadBattle();
            var handler = (TutorialHandler)App.TutorialHandler;
            handler.Initialize();
            return handler;
        }

        /// <summary>
        /// App.FinishInit's start: the handler starts at the step that PlayerPrefs saved.
        /// </summary>
        private static TutorialHandler StartAt(TutorialHandler handler, TutorialEnums saved, List<TutorialEnums> started = null)
        {
            if (started != null) handler.StepChanged += (s, e) => started.Add(e.Object1.TypeStep);
            PlayerPrefs.SetInt("TutorialSavedStep", (int)saved);
            handler.Start(PlayerPrefs.GetInt("TutorialSavedStep", 1));
            return handler;
        }

        [Fact]
        public void StepAdvancesWhenItsEventComes()
        {
            var started = new List<TutorialEnums>();
            StartAt(StartApp(), TutorialEnums.step_20, started);

            App.EventsManager.Raise(EventLogic.SkipUpgradeShipPart);
            Assert.Equal(new[] { TutorialEnums.step_20 }, started);

            App.EventsManager.Raise(EventLogic.UpgradeShipPart);
            App.EventsManager.Raise(EventLogic.SkipUpgradeShipPart);
            Assert.Equal(new[] { TutorialEnums.step_20, TutorialEnums.step_21, TutorialEnums.step_22 }, started);
            Assert.Equal(22, PlayerPrefs.GetInt("TutorialSavedStep"));
        }

        [Fact]
        public void ClicksOutsideTheActiveElementAreRefusedWhileTheStepIsActive()
        {
            var handler = StartApp();
            var clicked = new List<UIEnums>();
            Button Bind(UIEnums element)
            {
                var button = new GameObject(element.ToString(), typeof(Button)).GetComponent<Button>();
                App.UIManager.Bind(button, element, () => clicked.Add(element));
                return button;
            }
            var start = Bind(UIEnums.UIMainHeader_StartBattle);
            var upgrade = Bind(UIEnums.UIMainMenu_upgradeButton);
            var click = new PointerEventData(EventSystem.current);
            StartAt(handler, TutorialEnums.step_17);

            Engine.Frame();
            upgrade.OnPointerClick(click);
            Assert.Equal(new[] { UIEnums.UIMainMenu_upgradeButton }, clicked);

            // The menu is on screen: step 17 shows and locks all but its button.
            typeof(UIRoot).GetProperty(nameof(UIRoot.State)).SetValue(App.UI, UIRoot.UIState.Main);
            Engine.Frame();
            Assert.True(App.UI.TutorialWindow.Showed);
            upgrade.OnPointerClick(click);
            Engine.Frame();
            start.OnPointerClick(click);
            Assert.Equal(new[] { UIEnums.UIMainMenu_upgradeButton, UIEnums.UIMainHeader_StartBattle }, clicked);
        }

        [Fact]
        public void ProgressIsSavedAndReadBack()
        {
            var progress = new TutorialProgress();
            Assert.Equal(TutorialEnums.Undefined, progress.CurrentStep);
            progress.CurrentStep = TutorialEnums.step_15;
            progress.SetStepPassed(TutorialEnums.step_14);

            PlayerPrefs.Reload();
            Assert.Equal("{\"current\":15,\"passed\":[14]}", PlayerPrefs.GetString("TUTORIAL_PROGRESS"));
            var read = new TutorialProgress();
            Assert.Equal(TutorialEnums.step_15, read.CurrentStep);
            Assert.True(read.IsStepPasssed(TutorialEnums.step_14));
            Assert.False(read.IsStepPasssed(TutorialEnums.step_15));
        }

        [Fact]
        public void NextButtonEndsTheLastStepAndTheTutorialSaysItIsDone()
        {
            var handler = StartApp();
            var done = 0;
            handler.TutorialDone += (s, e) => done++;
            StartAt(handler, TutorialEnums.step_35);

            var next = (Button)Host.Get(App.UI.TutorialWindow, "next");
            next.onClick.Invoke();

            Assert.Equal(1, done);
            Assert.False(handler.IsActive);
            Assert.Equal(TutorialEnums.Finished, App.TutorialProgress.CurrentStep);
            Assert.True(App.TutorialProgress.IsStepPasssed(TutorialEnums.step_35));
        }
    }
}
