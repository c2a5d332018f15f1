// The 3D text engine's own names of the control and space characters it tests for (its missing file, written from its callers).
namespace PriviZo.FlyingText3D
{
    internal class Ascii
    {
        public const char NULL = '\0';
        public const char LF = '\n';
        public const char CR = '\r';
        public const char SP = ' ';
    }
}
