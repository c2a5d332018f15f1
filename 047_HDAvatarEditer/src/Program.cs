/*
 * Declares an empty Program class in the HDAvatarEditer namespace.
 */
namespace HDAvatarEditer
{
    class Program
    {
    }
}
