/*
 * Broad error categories: a missing file, exhausted memory, or anything else.
 */
namespace _3DPPT_IMAGE
{
    public enum ErrorType
    {
        FileNotExist,
        OutOfMemory,
        Other
    }
}
