// Stand-in for UnityEngine.Animator and AnimatorStateInfo: there is no state machine asset, so the animator keeps
// the triggers the code sets and the state it was told to Play; the state's
// normalized time runs on with game time (times speed, one second a cycle) while the animator is enabled and active.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal string name;
        internal float time, lengthValue;

        /// <summary>Cycles played: the integer part counts loops, the fraction is the progress in this one.</summary>
        public float normalizedTime { get { return lengthValue > 0 ? time / lengthValue : 0f; } }
    }

    public class Animator : Behaviour
    {
        /// <summary>Seconds one cycle of a state lasts (no clips are known).</summary>
        const float StateLength = 1f;

        public float speed = 1f;
        [NonSerialized] string stateName = "";
        [NonSerialized] float stateTime;
        [NonSerialized] HashSet<string> triggers = new HashSet<string>();

        public void SetTrigger(string name) { triggers.Add(name); }

        /// <summary>Switches to the state at the given normalized time; with no time given, a different state
        /// starts from its beginning and the current one carries on.</summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            if (float.IsNegativeInfinity(normalizedTime)) { if (stateName != this.stateName) stateTime = 0f; }
            else stateTime = normalizedTime * StateLength;
            this.stateName = stateName ?? "";
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { name = stateName, time = stateTime, lengthValue = StateLength };
        }

        void Update() { stateTime += Time.deltaTime * speed; }
    }
}
