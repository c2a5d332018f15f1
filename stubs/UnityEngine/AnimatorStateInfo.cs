// Stands in for Unity's UnityEngine.AnimatorStateInfo: where an animator layer's current state is.
namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal AnimatorStateInfo(int fullPathHash, int shortNameHash, float normalizedTime, float length, float speed, bool loop)
        {
            this.fullPathHash = fullPathHash;
            this.shortNameHash = shortNameHash;
            this.normalizedTime = normalizedTime;
            this.length = length;
            this.speed = speed;
            this.loop = loop;
        }

        public int fullPathHash { get; }

        public int shortNameHash { get; }

        /// <summary>Loops done plus the share of the current one: 1.5 is halfway through the second pass.</summary>
        public float normalizedTime { get; }

        public float length { get; }

        public float speed { get; }

        public bool loop { get; }

        public bool IsName(string name)
        {
            int hash = Animator.StringToHash(name);
            return hash == fullPathHash || hash == shortNameHash;
        }
    }
}
