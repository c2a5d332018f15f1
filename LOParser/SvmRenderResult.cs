namespace LOParser
{
    /// <summary>What a metafile render gives back: whether it worked, and the picture it wrote.</summary>
    public class SvmRenderResult
    {
        public bool result;
        public string outpath;
    }
}
