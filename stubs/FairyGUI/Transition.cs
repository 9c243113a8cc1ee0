// Stand-in for FairyGUI's Transition: a timeline of `duration` seconds with labels, advanced on the frame loop by a hidden "FairyGUI.Stage" GameObject.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FairyGUI
{
    public class Transition
    {
        const float Eps = 1e-4f;

        public string name;
        public GComponent owner { get; }
        /// <summary>Length of one pass in seconds (0: a pass ends on the next frame).</summary>
        public float totalDuration { get; }
        public bool autoPlay { get; set; }
        public int autoPlayTimes { get; set; } = 1;
        public float autoPlayDelay { get; set; }

        readonly string[] labels;
        readonly Dictionary<string, TransitionHook> hooks = new Dictionary<string, TransitionHook>();

        bool m_playing, paused;
        int times, passes, startFrame, session;
        float delay, elapsed;
        PlayCompleteCallback onComplete;

        public Transition(GComponent owner, string name, float duration = 0, IEnumerable<string> labels = null)
        {
            this.owner = owner;
            this.name = name;
            totalDuration = Math.Max(0, duration);
            this.labels = labels == null ? new string[0] : new List<string>(labels).ToArray();
        }

        public bool playing { get { return m_playing; } }
        public bool isPaused { get { return paused; } }

        public void Play() { Play(1, 0, null); }
        public void Play(PlayCompleteCallback onComplete) { Play(1, 0, onComplete); }

        /// <summary>Plays <paramref name="times"/> passes (-1: until Stop) after <paramref name="delay"/> seconds; a transition already
        /// playing is stopped first, running its completion callback, as FairyGUI does.</summary>
        public void Play(int times, float delay = 0, PlayCompleteCallback onComplete = null)
        {
            Stop(true, true);
            m_playing = true;
            paused = false;
            this.times = times;
            this.delay = Math.Max(0, delay);
            this.onComplete = onComplete;
            passes = 0;
            elapsed = 0;
            startFrame = Time.frameCount;
            session++;
            Runner.Add(this);
        }

        public void Stop() { Stop(true, false); }

        /// <summary>
        /// setToComplete is ignored because nothing is animated here; in FairyGUI it jumps every
        /// item to its end value before stopping.
        /// </summary>
        public void Stop(bool setToComplete, bool processCallback)
        {
            if (!m_playing) return;
            m_playing = false;
            paused = false;
            session++;
            PlayCompleteCallback cb = onComplete;
            onComplete = null;
            if (processCallback) cb?.Invoke();
        }

        public void SetPaused(bool paused)
        {
            if (!m_playing || this.paused == paused) return;
            this.paused = paused;
        }

        public void SetHook(string label, TransitionHook callback)
        {
            CheckLabel(label);
            if (callback == null) hooks.Remove(label);
            else hooks[label] = callback;
        }

        public void SetValue(string label, params object[] aParams)
        {
            // the package format holds no keyframe values to overwrite: only the label is checked
            CheckLabel(label);
        }

        void CheckLabel(string label)
        {
            if (Array.IndexOf(labels, label) < 0) throw new Exception("label not exists");
        }

        internal void OnOwnerAddedToStage()
        {
            if (autoPlay && !m_playing) Play(autoPlayTimes, autoPlayDelay, null);
        }

        internal void OnOwnerRemovedFromStage()
        {
            Stop(false, false);
        }

        internal static void StopAll() { Runner.StopAll(); }

        void Advance(float dt)
        {
            if (!m_playing || paused || Time.frameCount <= startFrame) return;
            elapsed += dt;
            if (elapsed + Eps < delay) return;
            int s = session;
            if (totalDuration <= 0)
            {
                EndPass();
                return;
            }
            while (m_playing && s == session && elapsed + Eps >= delay + totalDuration * (passes + 1))
                EndPass();
        }

        // end of a pass: the hooks of the labels, in label order, then completion after the last pass
        void EndPass()
        {
            int s = session;
            passes++;
            foreach (string label in labels)
            {
                if (!hooks.TryGetValue(label, out TransitionHook hook)) continue;
                // FairyGUI calls a hook when playback reaches its label's time, but here every
                // hook runs at the end of each pass, so labels set only the order and not the
                // moment.
                hook();
                if (s != session || !m_playing) return;
            }
            if (times >= 0 && passes >= Math.Max(1, times))
            {
                m_playing = false;
                session++;
                PlayCompleteCallback cb = onComplete;
                onComplete = null;
                cb?.Invoke();
            }
        }

        public override string ToString() { return "Transition " + name; }

        /// <summary>The hidden GameObject "FairyGUI.Stage" whose Update advances every playing transition by Time.deltaTime.</summary>
        sealed class Runner : MonoBehaviour
        {
            static Runner instance;
            static readonly List<Transition> active = new List<Transition>();

            internal static void Add(Transition t)
            {
                if (instance == null)
                {
                    var go = new GameObject("FairyGUI.Stage");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<Runner>();
                }
                if (!active.Contains(t)) active.Add(t);
            }

            internal static void StopAll()
            {
                foreach (var t in active.ToArray()) t.Stop(false, false);
                active.Clear();
            }

            void Update()
            {
                float dt = Time.deltaTime;
                foreach (var t in active.ToArray())
                {
                    try { t.Advance(dt); }
                    catch (Exception e) { Debug.LogException(e); }
                }
                active.RemoveAll(t => !t.m_playing);
            }

            void OnDestroy()
            {
                if (instance == this) StopAll();
            }
        }
    }
}
