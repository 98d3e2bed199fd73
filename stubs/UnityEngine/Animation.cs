// Stand-in for Unity (not the engine): legacy Animation with named states. A clip is a name, a
// length and maybe straight-line curves: a state plays for its clip's length, then stops unless it
// loops. Of the curves only those on the object's local position move anything.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    // A straight line from one key to the other, held before the first and after the last.
    public class AnimationCurve
    {
        internal float timeStart, valueStart, timeEnd, valueEnd;

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            AnimationCurve curve = new AnimationCurve();
            curve.timeStart = timeStart;
            curve.valueStart = valueStart;
            curve.timeEnd = timeEnd;
            curve.valueEnd = valueEnd;
            return curve;
        }

        internal float Evaluate(float time)
        {
            return valueStart + (valueEnd - valueStart) * Mathf.Clamp01((time - timeStart) / (timeEnd - timeStart));
        }
    }

    public class AnimationClip : Object
    {
        float placeholderLength;
        public WrapMode wrapMode { get; set; }
        Dictionary<string, AnimationCurve> curves = new Dictionary<string, AnimationCurve>();

        // Read-only to the scripts, as in Unity: the end of the clip's curves, or the length the scene
        // gives a placeholder clip.
        public float length
        {
            get
            {
                float end = placeholderLength;
                foreach (AnimationCurve c in curves.Values)
                {
                    end = Math.Max(end, c.timeEnd);
                }
                return end;
            }
            internal set { placeholderLength = value; }
        }

        // Curves on the clip's own object (relativePath ""); its localPosition.x, .y or .z is sampled.
        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
        {
            // relativePath and type are ignored here, and curves are keyed by property name alone.
            // Unity binds a curve by path, type and property.
            curves[propertyName] = curve;
        }

        // Sets the object's local position from the curves at that time of the clip.
        internal void Sample(Transform transform, float time)
        {
            foreach (KeyValuePair<string, AnimationCurve> c in curves)
            {
                float value = c.Value.Evaluate(time);
                if (c.Key == "localPosition.x")
                {
                    transform.localPosition.x = value;
                }
                else if (c.Key == "localPosition.y")
                {
                    transform.localPosition.y = value;
                }
                else if (c.Key == "localPosition.z")
                {
                    transform.localPosition.z = value;
                }
            }
        }
    }

    public class AnimationState
    {
        public string name { get; set; }
        public AnimationClip clip { get; internal set; }
        public float time { get; set; }
        public bool enabled { get; set; }
    }

    public class Animation : Behaviour, IEnumerable
    {
        public AnimationClip clip;
        List<AnimationState> states = new List<AnimationState>();
        AnimationState queued;

        public AnimationState this[string name]
        {
            get { return states.Find(s => s.name == name); }
        }

        public bool isPlaying
        {
            get { return states.Exists(s => s.enabled); }
        }

        public IEnumerator GetEnumerator()
        {
            return states.ToArray().GetEnumerator();
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            AnimationState state = new AnimationState();
            state.name = newName;
            state.clip = clip;
            states.Add(state);
        }

        // Plays the default clip.
        public bool Play()
        {
            AnimationState state = clip == null ? null : states.Find(s => s.clip == clip);
            return state != null && Play(state.name);
        }

        public bool Play(string animation)
        {
            AnimationState state = this[animation];
            if (state == null)
            {
                Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
                return false;
            }
            Stop();
            state.enabled = true;
            return true;
        }

        public void CrossFade(string animation, float fadeLength)
        {
            // fadeLength is ignored and the clip cuts in at once, where Unity blends over that
            // many seconds.
            Play(animation);
        }

        // Plays once what plays now has ended.
        public AnimationState CrossFadeQueued(string animation, float fadeLength)
        {
            if (!isPlaying)
            {
                Play(animation);
                return this[animation];
            }
            queued = this[animation];
            return queued;
        }

        // Stopping rewinds.
        public void Stop()
        {
            foreach (AnimationState s in states)
            {
                s.enabled = false;
                s.time = 0f;
            }
            queued = null;
        }

        internal override Component Copy()
        {
            Animation copy = (Animation)base.Copy();
            copy.states = new List<AnimationState>();
            foreach (AnimationState s in states)
            {
                copy.AddClip(s.clip, s.name);
            }
            return copy;
        }

        // A state's curves are sampled as it plays and held at its end. A looping state wraps; a
        // clamped one holds its end; any other stops and rewinds.
        internal override void EngineUpdate()
        {
            foreach (AnimationState s in states)
            {
                if (!s.enabled)
                {
                    continue;
                }
                s.time += Time.deltaTime;
                s.clip.Sample(transform, s.time);
                if (s.time >= s.clip.length)
                {
                    if (s.clip.wrapMode == WrapMode.Loop || s.clip.wrapMode == WrapMode.PingPong)
                    {
                        // PingPong wraps forward here like Loop, where Unity plays it back and
                        // forth.
                        s.time = s.clip.length > 0f ? s.time % s.clip.length : 0f;
                    }
                    else if (s.clip.wrapMode == WrapMode.ClampForever)
                    {
                        s.time = s.clip.length;
                    }
                    else
                    {
                        s.enabled = false;
                        s.time = 0f;
                    }
                }
            }
            if (queued != null && !isPlaying)
            {
                Play(queued.name);
            }
        }
    }
}
