// Stands in for Unity's UnityEngine.Animator: keeps its controller, parameters, weights and current state, whose time runs with the
// game clock; no pose is computed.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();
        private readonly Dictionary<int, float> _layerWeights = new Dictionary<int, float>();
        private readonly Vector3[] _ikPositions = new Vector3[4];
        private readonly Quaternion[] _ikRotations = new Quaternion[4];
        private readonly float[] _ikPositionWeights = new float[4];
        private readonly float[] _ikRotationWeights = new float[4];
        private string _stateName = "";
        private float _stateTime;
        private float _since;
        private float _speed = 1f;

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public Avatar avatar { get; set; }

        public bool applyRootMotion { get; set; }

        /// <summary>The playback rate; a change keeps the state's time so far.</summary>
        public float speed
        {
            get { return _speed; }
            set { _stateTime = StateTime(); _since = Time.time; _speed = value; }
        }

        /// <summary>The controller's layers: the stand-in's controllers have only the base one.</summary>
        public int layerCount { get { return runtimeAnimatorController == null ? 0 : 1; } }

        public int GetLayerIndex(string layerName)
        {
            return layerCount > 0 && layerName == "Base Layer" ? 0 : -1;
        }

        public void SetLayerWeight(int layerIndex, float weight)
        {
            _layerWeights[layerIndex] = weight;
        }

        public void SetTrigger(string name)
        {
            _parameters[name] = true;
        }

        public void SetBool(string name, bool value)
        {
            _parameters[name] = value;
        }

        public void SetInteger(string name, int value)
        {
            _parameters[name] = value;
        }

        public void SetFloat(string name, float value)
        {
            _parameters[name] = value;
        }

        public void SetFloat(string name, float value, float dampTime, float deltaTime)
        {
            _parameters[name] = value;
        }

        public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition)
        {
            _ikPositions[(int)goal] = goalPosition;
        }

        public void SetIKRotation(AvatarIKGoal goal, Quaternion goalRotation)
        {
            _ikRotations[(int)goal] = goalRotation;
        }

        public void SetIKPositionWeight(AvatarIKGoal goal, float value)
        {
            _ikPositionWeights[(int)goal] = value;
        }

        public void SetIKRotationWeight(AvatarIKGoal goal, float value)
        {
            _ikRotationWeights[(int)goal] = value;
        }

        /// <summary>Starts the named state; a normalized time given places it that far into its clip.</summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            _stateName = stateName ?? "";
            _stateTime = float.IsInfinity(normalizedTime) ? 0f : normalizedTime * StateLength();
            _since = Time.time;
        }

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Play(stateNameHash == StringToHash(_stateName) ? _stateName : stateNameHash.ToString(), layer, normalizedTime);
        }

        /// <summary>Returns the state to the controller's start: no state playing, parameters cleared.</summary>
        public void Rebind()
        {
            _parameters.Clear();
            _stateName = "";
            _stateTime = 0f;
            _since = Time.time;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            AnimationClip clip = StateClip();
            float length = StateLength();
            int hash = StringToHash(_stateName);
            return new AnimatorStateInfo(StringToHash("Base Layer." + _stateName), hash, StateTime() / length, length, _speed, clip != null && clip.isLooping);
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            AnimationClip clip = StateClip();
            return clip == null ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo(clip) };
        }

        /// <summary>The stand-in's states change at once, so there is never a next state.</summary>
        public AnimatorClipInfo[] GetNextAnimatorClipInfo(int layerIndex)
        {
            return new AnimatorClipInfo[0];
        }

        /// <summary>Unity's name hash: the CRC-32 of the name's UTF-8 bytes.</summary>
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
                }
            }
            return (int)~crc;
        }

        private float StateTime()
        {
            return _stateTime + (Time.time - _since) * _speed;
        }

        /// <summary>The controller's clip named as the state, if any.</summary>
        private AnimationClip StateClip()
        {
            if (runtimeAnimatorController == null || _stateName.Length == 0)
            {
                return null;
            }
            return System.Array.Find(runtimeAnimatorController.animationClips, c => c != null && c.name == _stateName);
        }

        /// <summary>The state's clip length; a state without a clip lasts one second, as in Unity.</summary>
        private float StateLength()
        {
            AnimationClip clip = StateClip();
            return clip != null && clip.length > 0f ? clip.length : 1f;
        }
    }
}
