// Stand-in for Unity's Animator (UnityEngine): parameters, the played state and its tag, no state machine.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private Dictionary<string, object> _parameters;
        private int _stateHash;
        private int _tagHash;

        // The last state played.
        public string CurrentState { get; private set; }

        private Dictionary<string, object> Parameters
        {
            get { return _parameters ?? (_parameters = new Dictionary<string, object>()); }
        }

        #region Parameters

        public void SetBool(string name, bool value) { Parameters[name] = value; }
        public void SetInteger(string name, int value) { Parameters[name] = value; }
        public void SetFloat(string name, float value) { Parameters[name] = value; }
        /// <summary>
        /// The trigger stays set until ResetTrigger, since no transition here consumes it as
        /// Unity's do.
        /// </summary>
        public void SetTrigger(string name) { Parameters[name] = true; }
        public void ResetTrigger(string name) { Parameters[name] = false; }

        public bool GetBool(string name) { return Get<bool>(name); }
        public int GetInteger(string name) { return Get<int>(name); }
        public float GetFloat(string name) { return Get<float>(name); }
        public bool GetTrigger(string name) { return Get<bool>(name); }

        private T Get<T>(string name)
        {
            object value;
            return _parameters != null && _parameters.TryGetValue(name, out value) && value is T ? (T)value : default(T);
        }

        #endregion

        #region States

        /// <summary>
        /// Layer and normalizedTime are ignored, and the tag is cleared until the host calls
        /// SetTag.
        /// </summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            CurrentState = stateName;
            _stateHash = StringToHash(stateName);
            _tagHash = 0;
        }

        // The host tags the current state (what the controller's state would carry).
        public void SetTag(string tag)
        {
            _tagHash = StringToHash(tag);
        }

        /// <summary>
        /// The layer index is ignored.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(_stateHash, _tagHash);
        }

        // CRC-32 (IEEE) of the UTF-8 name.
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in Encoding.UTF8.GetBytes(name))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return unchecked((int)~crc);
        }

        #endregion
    }

    public struct AnimatorStateInfo
    {
        private int _shortNameHash;
        private int _tagHash;

        internal AnimatorStateInfo(int shortNameHash, int tagHash)
        {
            _shortNameHash = shortNameHash;
            _tagHash = tagHash;
        }

        public int shortNameHash { get { return _shortNameHash; } }
        public int tagHash { get { return _tagHash; } }
    }
}
