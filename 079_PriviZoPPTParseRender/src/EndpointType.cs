/*
 * Three endpoint styles for a line: plane, square or circular.
 */
namespace PriviZo.PPTParseRender
{
    public enum EndpointType
    {
        Plane,
        Square,
        Circular
    }
}
