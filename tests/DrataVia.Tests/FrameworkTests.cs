/*
 * Checks Boot's object pool and timers, the event bus, UIManager's click gate and AppVersion
 * parsing, each on a fresh engine that holds a Boot object. The constructor resets the engine,
 * makes Boot and runs one frame, so Boot has started before a test spawns or waits; Dispose resets
 * again for the next test.
 */
using System;
using System.Collections.Generic;
using DrataVia;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace DrataVia.Tests
{
    /// <summary>
    /// The game's framework: Boot's pools and timers, the event bus, the click gates, the version.
    /// </summary>
    [Collection("Engine")]
    public class FrameworkTests : IDisposable
    {
        public FrameworkTests()
        {
            Engine.Reset();
            new GameObject("Boot", typeof(Boot));
            Engine.Frame();
        }

        public void Dispose() => Engine.Reset();

        public class PooledItem : BaseObj
        {
            public int Spawns;
            /// <summary>
            /// The pool readies two of these before the first request; OnSpawn counts how often
            /// this object has been handed out.
            /// </summary>
            public override int PreSpawn => 2;
            protected override void OnSpawn() => Spawns++;
        }

        [Fact]
        public void PoolHandsBackTheSameObjectAfterItIsDespawned()
        {
            var first = Boot.Spawn<PooledItem>();
            Assert.True(first.gameObject.activeSelf);
            Assert.Equal(1, first.Spawns);

            first.Despawn();
            Assert.False(first.gameObject.activeSelf);

            // After the despawn, the first spawn returns the same object, now spawned twice; the
            // next two are further distinct objects, so a third is handed out even though PreSpawn
            // readied only two.
            var again = Boot.Spawn<PooledItem>();
            var second = Boot.Spawn<PooledItem>();
            var third = Boot.Spawn<PooledItem>();
            Assert.Same(first, again);
            Assert.Equal(2, again.Spawns);
            Assert.NotSame(again, second);
            Assert.NotSame(second, third);
        }

        [Fact]
        public void TimersCallBackAfterTheirTimeOrFrames()
        {
            var calls = new List<string>();
            // Frames count from these calls: nothing comes by the first frame, the frame callback
            // comes on the second, and the 0.5 s callback comes later, within seventeen frames in
            // all.
            Boot.WaitTime(0.5f, () => calls.Add("time"));
            Boot.WaitFrames(2, () => calls.Add("frames"));

            Engine.Frame();
            Assert.Empty(calls);
            Engine.Frame();
            Assert.Equal(new[] { "frames" }, calls);

            for (var i = 0; i < 15; i++) Engine.Frame();
            Assert.Equal(new[] { "frames", "time" }, calls);
        }

        [Fact]
        public void EventBusRunsEveryHandlerEvenWhenOneLeavesDuringTheRaise()
        {
            IEventsManager<EventLogic> events = new EventsManager();
            var heard = new List<object>();
            EventHandler<EventArgsGeneric<object[]>> once = null;
            once = (s, e) =>
            {
                heard.Add("once");
                events.UnSubscribe(EventLogic.Speed, once);
            };
            events.Subscribe(EventLogic.Speed, (s, e) => heard.Add(e.Object1[0]));
            events.Subscribe(EventLogic.Speed, once);

            // Handlers run last-subscribed first. The first raise calls once, which unsubscribes
            // itself, and the earlier handler still runs and records 2f. The second raise reaches
            // only that handler and records 1f. Raising Fire, which has no handlers, adds nothing.
            events.Raise(EventLogic.Speed, new object[] { 2f });
            events.Raise(EventLogic.Speed, new object[] { 1f });
            events.Raise(EventLogic.Fire);

            Assert.Equal(new object[] { "once", 2f, 1f }, heard);
        }

        [Fact]
        public void ClickIsThrottledWithinAFrameAndVetoedByBeforeClick()
        {
            var manager = new UIManager();
            var button = new GameObject("Fire", typeof(Button)).GetComponent<Button>();
            var clicks = 0;
            var allowed = true;
            manager.Bind(button, UIEnums.UIBattle_fireBtn_tutor, () => clicks++);
            manager.BeforeClick += key => allowed && key.key == UIEnums.UIBattle_fireBtn_tutor;
            var click = new PointerEventData(null);

            // Within one frame only the first click counts. A vetoed click does not use up the
            // frame's click, since an allowed click later in that same frame still counts.
            Engine.Frame();
            button.OnPointerClick(click);
            button.OnPointerClick(click);
            Assert.Equal(1, clicks);

            Engine.Frame();
            allowed = false;
            button.OnPointerClick(click);
            Assert.Equal(1, clicks);

            allowed = true;
            button.OnPointerClick(click);
            Assert.Equal(2, clicks);
        }

        [Fact]
        public void VersionRevisionIsItsLastNumber()
        {
            Assert.Equal(215, AppVersion.FromString("1.4.215").revnum);
        }
    }
}
