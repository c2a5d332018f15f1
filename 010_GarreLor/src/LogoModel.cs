namespace GarreLor
{
    /// <summary>
    /// A thumbnail or preview image of a resource: which kind, from which camera, at which size.
    /// </summary>
    public class LogoModel : BasicModel
    {
        public LogoType MultiLogoType;
        public CameraPos CameraPosition;
        public LogoSize SizeValue;
        public ImageSize ImageSizeValue = ImageSize.Size80;

        /// <summary>
        /// Hand back the cached image at once and fetch the newest in the background.
        /// </summary>
        public bool isAlwaysNew;

        public LogoModel(string resourceId, LogoType logoType, CameraPos cameraPos, LogoSize sizeValue, ImageSize imageSize, bool isAlwaysNew)
            : base(resourceId, LODValue.LOD0, ResStyle.NONE)
        {
            MultiLogoType = logoType;
            CameraPosition = cameraPos;
            SizeValue = sizeValue;
            ImageSizeValue = imageSize;
            this.isAlwaysNew = isAlwaysNew;
        }

        public LogoModel(string resourceId, LogoType logoType, CameraPos cameraPos, LogoSize sizeValue, bool isAlwaysNew)
            : this(resourceId, logoType, cameraPos, sizeValue, ImageSize.Size80, isAlwaysNew)
        {
        }

        public string ResourceID
        {
            get { return ResourceId; }
            set { ResourceId = value; }
        }
    }
}
