/*
 * Declares RedoUndo in the AvatarCore namespace; the class has no members.
 */
using UnityEngine;

namespace HDAvatarEditer.AvatarCore
{
    public class RedoUndo
    {
    }
}
