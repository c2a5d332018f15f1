/*
 * Shows a login dialog and invokes the callback after a successful login.
 */
using System;

namespace RallaTor.Scripts
{
    public interface IShowLoginDialog
    {
        void Show(Action loginSuccessCallback);
    }
}
