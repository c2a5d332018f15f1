using System.Collections.Generic;

namespace MultiLoader.Data
{
    /// <summary>
    /// Outcome of putting a model's or scene's packed textures back on its materials, with every resource it used.
    /// </summary>
    public class TextureUpdateResult
    {
        public bool bError;
        public string errorMsg = string.Empty;
        public List<string> DependResourceIDs = new List<string>();
    }
}
