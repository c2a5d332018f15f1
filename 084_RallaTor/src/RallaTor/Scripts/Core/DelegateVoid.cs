/*
 * Declares a delegate type for callbacks that take no arguments and return nothing.
 */
#region


#endregion

namespace RallaTor.Scripts.Core
{
    public delegate void DelegateVoid();
}
