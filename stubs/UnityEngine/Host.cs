// Stand-in for the Unity engine's player loop, so that a host program or test can play the game's
// part: step a frame, press a key, and click, type or slide in the next GUI pass.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Host
    {
        private static readonly List<(MonoBehaviour Owner, IEnumerator Routine, float Due)> routines = new List<(MonoBehaviour, IEnumerator, float)>();
        private static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        private static readonly List<(string Kind, string Text, object Value)> drawn = new List<(string, string, object)>();
        private static (string Target, object Input)? pending;

        /// <summary>The controls of the last GUI pass: kind, text and value.</summary>
        public static IReadOnlyList<(string Kind, string Text, object Value)> Drawn => drawn;

        /// <summary>The key is down during the next frame.</summary>
        public static void Press(KeyCode key) => pressed.Add(key);

        /// <summary>
        /// Clicks a button or toggle, or types text into a field or sets a slider, in the next GUI
        /// pass. The control is addressed by its own text, trimmed, or by the label drawn just
        /// before it.
        /// </summary>
        public static void Click(string target, object input = null) => pending = (target, input);

        /// <summary>Runs Start once, then Update, the due coroutines and OnGUI, then advances the time.</summary>
        public static void Step(float deltaTime = 0.1f)
        {
            Input.down.UnionWith(pressed);
            pressed.Clear();
            var behaviours = GameObject.live.Where(g => g.activeSelf).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
            foreach (var behaviour in behaviours.Where(b => b != null && !b.started))
            {
                behaviour.started = true;
                behaviour.Send("Start");
            }
            foreach (var behaviour in behaviours.Where(b => b != null))
                behaviour.Send("Update");
            var due = routines.FindAll(r => r.Due <= Time.time);
            routines.RemoveAll(r => r.Due <= Time.time);
            foreach (var routine in due)
                Run(routine.Owner, routine.Routine);
            drawn.Clear();
            foreach (var behaviour in behaviours.Where(b => b != null))
                behaviour.Send("OnGUI");
            pending = null;
            Input.down.Clear();
            Time.time += deltaTime;
        }

        /// <summary>Runs the coroutine to its next yield while its owner lives.</summary>
        internal static void Run(MonoBehaviour owner, IEnumerator routine)
        {
            if (owner != null && routine.MoveNext())
                routines.Add((owner, routine, Time.time + (routine.Current is WaitForSeconds wait ? wait.seconds : 0f)));
        }

        internal static object Draw(string kind, string text, object value, Func<object, object> take = null)
        {
            if (take != null && pending is { } action &&
                (text?.Trim() == action.Target || (drawn.Count > 0 && drawn[^1].Kind == "Label" && drawn[^1].Text == action.Target)))
            {
                value = take(action.Input);
                pending = null;
            }
            drawn.Add((kind, text, value));
            return value;
        }
    }
}
