// Stand-in for the Unity 4 engine (UnityEngine): legacy Animation and Mecanim Animator, keeping only which clip or state plays.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimationCullingType
    {
        AlwaysAnimate,
    }

    [Serializable]
    public class AnimationState
    {
        public string name;
        public float speed = 1f;
    }

    public class Animation : Behaviour
    {
        public AnimationCullingType cullingType;
        private string current;
        private List<AnimationState> states = new List<AnimationState>();

        public AnimationState this[string name]
        {
            get
            {
                // An unknown name gets a new state here, whereas Unity gives null for a clip the
                // component doesn't hold.
                AnimationState state = states.Find(s => s.name == name);
                if (state == null)
                {
                    state = new AnimationState { name = name };
                    states.Add(state);
                }
                return state;
            }
        }

        public bool Play(string animation)
        {
            current = animation;
            // This always returns true, while Unity returns false when there is no clip of that
            // name.
            return true;
        }

        public void CrossFade(string animation, float fadeLength = 0.3f)
        {
            current = animation;
        }

        public bool IsPlaying(string name)
        {
            return current == name;
        }
    }

    public struct AnimatorStateInfo
    {
        public int nameHash;
    }

    public class Animator : Behaviour
    {
        public float speed = 1f;
        public bool applyRootMotion;
        private int currentHash;

        // FNV-1a: string.GetHashCode differs between runs.
        public static int StringToHash(string name)
        {
            uint hash = 2166136261;
            foreach (char c in name)
            {
                hash = (hash ^ c) * 16777619;
            }
            return (int)hash;
        }

        public void Play(int stateNameHash, int layer = -1)
        {
            currentHash = stateNameHash;
        }

        public void CrossFade(int stateNameHash, float transitionDuration)
        {
            currentHash = stateNameHash;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { nameHash = currentHash };
        }

        // Parameters only drive the controller's transitions, which are not modelled.
        public void SetFloat(string name, float value)
        {
        }

        public string GetLayerName(int layerIndex)
        {
            return "Base Layer";
        }
    }
}
