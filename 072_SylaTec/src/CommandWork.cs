/*
 * CommandBody carries a command type, an optional custom type name and a parameter. CommandWork
 * passes that body to its callback holder when the queue runs it.
 */
using PriviZo.UndoRedo;
using ND3DPPTCommon;

namespace SylaTec
{
    public class CommandBody
    {
        public CommandType Type;
        public string CustomType = null;
        public object Param;
    }
    public class CommandWork : Work
    {
        public CommandBody CommandBody;
        public WeakAction<CommandBody> OnDealCallback;
        public override void Do()
        {
            base.Do();
            // Any exception from a handler is logged and swallowed, so Complete below is still
            // reached.
            try
            {
                OnDealCallback?.Invoke(CommandBody);
            }
            catch (System.Exception ex)
            {
                LogHelper.LogError(ex,"");
            }
            Complete();
        }
    }
}
