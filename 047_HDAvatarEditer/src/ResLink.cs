namespace HDAvatarEditer
{
    /// <summary>
    /// A role's hold on the resources it is loading: each started load adds to it and each
    /// reported one removes from it, so Count is the loads still running for the role.
    /// </summary>
    public class ResLink
    {
        public CharacterBase Owner { get; private set; }
        public int Count { get; private set; }

        public ResLink(CharacterBase owner)
        {
            Owner = owner;
        }

        public void Add()
        {
            Count++;
        }

        public void Remove()
        {
            if (Count > 0)
                Count--;
        }
    }
}
