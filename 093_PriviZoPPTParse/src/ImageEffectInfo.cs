namespace PriviZo.PPTParse
{
    /// <summary>
    /// The effects a drawn item has (shadow, soft edge, glow, reflection, 3D prism or rotation).
    /// </summary>
    public struct ImageEffectInfo
    {
        public bool hasShadow;
        public ShadowInfo shadowInfo;
        public bool hasSoftedge;
        public bool hasGlow;
        public bool hasReflectionSwitch;
        public bool hasPrism;
        public bool hasShape3dRotation;

        public bool hasImageEffect()
        {
            return hasShadow || hasSoftedge || hasGlow || hasReflectionSwitch || hasPrism || hasShape3dRotation;
        }
    }
}
