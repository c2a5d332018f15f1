namespace GarreLor
{
    /// <summary>
    /// A logo download's result with the model it was asked for.
    /// </summary>
    public class DelegateLogoData
    {
        public DownloadData data;
        public LogoModel logoModel;

        public DelegateLogoData(DownloadData data, LogoModel logoModel)
        {
            this.data = data;
            this.logoModel = logoModel;
        }
    }
}
