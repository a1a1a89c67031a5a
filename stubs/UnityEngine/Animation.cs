// Stands in for the Unity engine's animation (Animator, Animation, AnimationCurve, Keyframe): these hold their values and do nothing (nothing is animated); AnimationCurve evaluates for real.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Holds the parameters and the state last asked for; no state machine runs.</summary>
    public class Animator : Behaviour
    {
        private readonly Dictionary<int, object> _parameters = new Dictionary<int, object>();
        private int _state;
        private bool _playback;

        /// <summary>A name's id: the same name always gives the same id (FNV-1a over its UTF-16 units).</summary>
        public static int StringToHash(string name)
        {
            unchecked
            {
                var hash = (int)2166136261;
                foreach (var c in name ?? "") hash = (hash ^ c) * 16777619;
                return hash;
            }
        }

        public void Play(string stateName) => Play(StringToHash(stateName));
        public void Play(int stateNameHash) => _state = stateNameHash;

        /// <summary>
        /// The animation events of the controller's clips, by the trigger that plays them: the message the clip sends to
        /// the scripts on the animator's object.
        /// </summary>
        public readonly Dictionary<int, string> events = new Dictionary<int, string>();

        public void SetTrigger(string name) => SetTrigger(StringToHash(name));

        public void SetTrigger(int id)
        {
            _parameters[id] = true;
            if (events.TryGetValue(id, out var message)) gameObject.SendMessage(message);
        }
        public void SetBool(string name, bool value) => _parameters[StringToHash(name)] = value;
        public void SetFloat(string name, float value) => _parameters[StringToHash(name)] = value;

        public void StartPlayback() => _playback = true;
        public void StopPlayback() => _playback = false;
    }

    /// <summary>The legacy animation component. Animations are not shipped, so it has no clip: Play plays nothing.</summary>
    public class Animation : Behaviour
    {
        // No clips are shipped, so nothing plays.
        public bool Play() => false;
        public void Stop() { }
        public bool isPlaying => false;
    }

    public struct Keyframe
    {
        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }

        public float time { get; set; }
        public float value { get; set; }
        /// <summary>The slope coming into the key; infinite makes the segment before it hold the previous value.</summary>
        public float inTangent { get; set; }
        /// <summary>The slope leaving the key; infinite makes the segment after it hold this key's value.</summary>
        public float outTangent { get; set; }
    }

    /// <summary>
    /// A curve through keys sorted by time: between two keys a cubic Hermite spline on their out and in tangents (a
    /// straight line when both tangents are the segment's slope); before the first key and after the last, their values.
    /// </summary>
    public class AnimationCurve
    {
        private Keyframe[] _keys;

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        /// <summary>A copy of the keys; setting it replaces them.</summary>
        public Keyframe[] keys
        {
            get => (Keyframe[])_keys.Clone();
            set
            {
                _keys = (Keyframe[])(value ?? new Keyframe[0]).Clone();
                Array.Sort(_keys, (a, b) => a.time.CompareTo(b.time));
            }
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            var slope = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, slope, slope), new Keyframe(timeEnd, valueEnd, slope, slope));
        }

        public float Evaluate(float time)
        {
            var n = _keys.Length;
            if (n == 0) return 0f;
            if (time <= _keys[0].time) return _keys[0].value;
            if (time >= _keys[n - 1].time) return _keys[n - 1].value;
            var i = 1;
            while (_keys[i].time < time) i++;
            var k0 = _keys[i - 1];
            var k1 = _keys[i];
            var dt = k1.time - k0.time;
            if (dt <= 0f) return k1.value;
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;
            var s = (time - k0.time) / dt;
            var s2 = s * s;
            var s3 = s2 * s;
            return (2f * s3 - 3f * s2 + 1f) * k0.value + (s3 - 2f * s2 + s) * dt * k0.outTangent
                   + (-2f * s3 + 3f * s2) * k1.value + (s3 - s2) * dt * k1.inTangent;
        }
    }
}
