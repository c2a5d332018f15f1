/*
 * Immutable description of a product to upload: title, file path, logo image path and an optional
 * tag, read by CommitToNDR.CommitProduct.
 */
namespace ResourceManager
{
    public struct CompleteProduct
    {
        public readonly string title;

        public readonly string path;
        public readonly string logoPath;

        public readonly string tag;
        public CompleteProduct(string title, string path, string logoPath,string tag="")
        {
            this.title = title;
            this.path = path;
            this.logoPath = logoPath;
            this.tag = tag;
        }
    }
}
