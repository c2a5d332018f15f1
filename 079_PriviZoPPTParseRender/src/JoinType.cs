/*
 * Three line join styles: circular, prism or mitre.
 */
namespace PriviZo.PPTParseRender
{
    public enum JoinType
    {
        Circular,
        Prism,
        Mitre
    }
}
