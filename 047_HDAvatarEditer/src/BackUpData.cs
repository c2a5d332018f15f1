namespace HDAvatarEditer
{
    /// <summary>
    /// A copy of one modifier of a role, taken before a part of the role changes, so that it can be
    /// put back on the role afterwards.
    /// </summary>
    public class BackUpData
    {
        public CharacterBase Owner { get; private set; }
        public IModifierData Data { get; private set; }

        public BackUpData(CharacterBase owner, IModifierData data)
        {
            Owner = owner;
            Data = data;
        }

        /// <summary>
        /// Puts the backed-up modifier back into the role's data.
        /// </summary>
        public void Restore()
        {
            if (Owner != null && Data != null)
                Owner.UpdateModifierData(Data);
        }
    }
}
