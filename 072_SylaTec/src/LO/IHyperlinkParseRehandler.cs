/*
 * A single hook that receives parsed hyperlink data for further handling.
 */
using PriviZo.Hyperlink;

namespace SylaTec.LO
{
    public interface IHyperlinkParseRehandler
    {
        void Handle(IHyperlinkData hyperlinkData);
    }
}
