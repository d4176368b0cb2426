// Stand-in for the Unity engine, not the real engine: an Animator that plays the states listed in
// its prefab (trigger states with an optional next, bool states), fires their events as messages
// and answers IsName for the state playing on each layer.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimatorEvent
    {
        public float time;
        public string functionName;
        public int intParameter;
    }

    public class AnimatorState
    {
        public string name;
        public int layer;
        public string trigger;
        public string @bool;
        public float length = 1;
        public List<AnimatorEvent> events = new List<AnimatorEvent>();
        public string next;
    }

    public struct AnimatorStateInfo
    {
        internal string stateName;
        public bool IsName(string name) => stateName == name;
    }

    public class Animator : Behaviour
    {
        public List<AnimatorState> states = new List<AnimatorState>();
        public float speed = 1;

        class Playing { public AnimatorState state; public float time; public int fired; public string queued; }

        readonly Dictionary<int, Playing> layers = new Dictionary<int, Playing>();
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        readonly HashSet<string> risen = new HashSet<string>();

        public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;

        public void SetBool(string name, bool value)
        {
            if (value && !GetBool(name)) risen.Add(name);
            bools[name] = value;
        }

        /// <summary>
        /// A trigger that no listed state uses is dropped here, whereas Unity keeps a trigger set
        /// until a transition uses it or ResetTrigger clears it.
        /// </summary>
        public void SetTrigger(string name)
        {
            foreach (Playing p in layers.Values)
                if (p.state.trigger == name && p.state.next != null) { p.queued = p.state.next; return; }
            AnimatorState s = states.Find(st => st.trigger == name);
            if (s != null) Play(s);
        }

        /// <summary>
        /// With nothing playing on a layer, IsName is false for every name; in Unity a layer always
        /// has a current state.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
            => new AnimatorStateInfo { stateName = layers.TryGetValue(layerIndex, out Playing p) ? p.state.name : null };

        void Play(AnimatorState s) => layers[s.layer] = new Playing { state = s };

        internal override void EngineUpdate()
        {
            foreach (AnimatorState s in states)
            {
                if (s.@bool == null || !GetBool(s.@bool)) continue;
                layers.TryGetValue(s.layer, out Playing p);
                bool free = p == null || (p.state.@bool != null && p.state != s);
                if ((free || risen.Contains(s.@bool)) && (p == null || p.state != s) && !Claimed(s)) Play(s);
            }
            risen.Clear();
            foreach (Playing p in new List<Playing>(layers.Values))
            {
                p.time += Time.deltaTime * speed;
                while (p.fired < p.state.events.Count && p.state.events[p.fired].time <= p.time)
                {
                    AnimatorEvent e = p.state.events[p.fired++];
                    Engine.SendToObject(gameObject, e.functionName, e.intParameter);
                }
                if (layers.TryGetValue(p.state.layer, out Playing current) && current != p) continue;
                if (p.state.@bool != null ? !GetBool(p.state.@bool) : p.time >= p.state.length)
                {
                    layers.Remove(p.state.layer);
                    AnimatorState next = p.queued == null ? null : states.Find(st => st.name == p.queued);
                    if (next != null) Play(next);
                }
            }
        }

        // A bool state that an earlier-listed bool state on the same layer already plays for stays off.
        bool Claimed(AnimatorState s)
        {
            foreach (AnimatorState other in states)
            {
                if (other == s) return false;
                if (other.layer == s.layer && other.@bool != null && GetBool(other.@bool) && layers.TryGetValue(s.layer, out Playing p) && p.state == other) return true;
            }
            return false;
        }
    }
}
