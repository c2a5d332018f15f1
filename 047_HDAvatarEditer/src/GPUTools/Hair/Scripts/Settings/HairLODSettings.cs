namespace GPUTools.Hair.Scripts.Settings
{
    /// <summary>
    /// Density, detail and width of the hair between StartDistance and EndDistance from the camera.
    /// </summary>
    [System.Serializable]
    public class HairLODSettings
    {
        public float DensityMin = 1;
        public float DensityMax = 1;
        public float DetailMin = 1;
        public float DetailMax = 1;
        public float WidthMin = 1;
        public float WidthMax = 1;
        public float StartDistance;
        public float EndDistance = 10;
    }
}
