/*
 * Declares an empty CanvasPlugin class with no members.
 */
using UnityEngine;

namespace CanvasPlugin
{
    public class CanvasPlugin
    {
    }
}
