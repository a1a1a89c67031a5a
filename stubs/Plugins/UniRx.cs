// Stands in for UniRx (Reactive Extensions for Unity): the timers the game subscribes to, run on the engine's frame loop and game time (Time.time); disposing a subscription cancels it.
using UnityEngine;
using System;

namespace UniRx
{
    public static class Observable
    {
        /// <summary>Emits 0 once, on a later frame after dueTime of game time has passed, then completes. Each subscription has its own timer.</summary>
        public static IObservable<long> Timer(TimeSpan dueTime) => new TimerObservable(dueTime);

        private sealed class TimerObservable : IObservable<long>
        {
            private readonly TimeSpan _dueTime;

            public TimerObservable(TimeSpan dueTime) { _dueTime = dueTime; }

            public IDisposable Subscribe(IObserver<long> observer)
            {
                if (observer == null) throw new ArgumentNullException(nameof(observer));
                return Engine.Later(() =>
                {
                    observer.OnNext(0L);
                    observer.OnCompleted();
                }, (float)_dueTime.TotalSeconds);
            }
        }
    }

    public static class ObservableExtensions
    {
        /// <summary>Subscribes with an action for each value; an error is thrown on, completion is ignored.</summary>
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
        {
            if (source == null) throw new ArgumentNullException(nameof(source));
            if (onNext == null) throw new ArgumentNullException(nameof(onNext));
            return source.Subscribe(new ActionObserver<T>(onNext));
        }

        private sealed class ActionObserver<T> : IObserver<T>
        {
            private readonly Action<T> _onNext;

            public ActionObserver(Action<T> onNext) { _onNext = onNext; }

            public void OnNext(T value) => _onNext(value);
            public void OnError(Exception error) => System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
            public void OnCompleted() { }
        }
    }
}
