/*
 * Checks that tutorial progress set through TutorialProgress is stored in PlayerPrefs and read
 * back by a new instance. Each test gets its own temp data folder, and setup and teardown reset
 * the engine and reload prefs so no state carries over.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

namespace DrataVia.Tests
{
    /// <summary>
    /// The tutorial's progress as PlayerPrefs keep it.
    /// </summary>
    [Collection("Engine")]
    public class TutorialTests : IDisposable
    {
        /// <summary>
        /// Unique per test instance, so no earlier run's stored prefs are found.
        /// </summary>
        private readonly string _data = Path.Combine(Path.GetTempPath(), "t9-" + Guid.NewGuid().ToString("N"));

        public TutorialTests()
        {
            Engine.Reset();
            // Set before the reload so prefs load from the new empty folder.
            Application.persistentDataPath = _data;
            PlayerPrefs.Reload();
        }

        public void Dispose()
        {
            Engine.Reset();
            PlayerPrefs.Reload();
            if (Directory.Exists(_data)) Directory.Delete(_data, true);
        }

        [Fact]
        public void ProgressIsSavedAndReadBack()
        {
            var progress = new TutorialProgress();
            Assert.Equal(TutorialEnums.Undefined, progress.CurrentStep);
            progress.CurrentStep = TutorialEnums.step_15;
            progress.SetStepPassed(TutorialEnums.step_14);

            // Reloading before the checks makes them read stored values.
            PlayerPrefs.Reload();
            Assert.Equal("{\"current\":15,\"passed\":[14]}", PlayerPrefs.GetString("TUTORIAL_PROGRESS"));
            var read = new TutorialProgress();
            Assert.Equal(TutorialEnums.step_15, read.CurrentStep);
            Assert.True(read.IsStepPasssed(TutorialEnums.step_14));
            // Being the current step does not mark a step as passed.
            Assert.False(read.IsStepPasssed(TutorialEnums.step_15));
        }
    }
}
