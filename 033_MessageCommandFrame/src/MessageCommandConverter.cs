/*
 * Turns a parsed Command into built MessageCommands through external parse hooks registered on the
 * two managers.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MessageCommandFrame
{
    public class MessageCommandConverter
    {
        public static MessageCommand GetMessageCommand(Command message,string tag)
        {
            var cmd = new MessageCommand(tag);

            // Without a ParseMessageCommandExternal handler the command has no actions. Build then
            // only logs an error, and the unbuilt command is still returned.
            if (MessageCommandManager.Instance.ParseMessageCommandExternal != null)
            {
                MessageCommandManager.Instance.ParseMessageCommandExternal(ref cmd, message);
            }
            cmd.Build();
            return cmd;
        }

        public static List<MessageCommand> GetMessageCommandList(Command message, string tag)
        {
            List<MessageCommand> cmdList = new List<MessageCommand>();
            if (MessageCommandListManager.Instance.ParseMessageCommandListExternal != null)
            {
                MessageCommandListManager.Instance.ParseMessageCommandListExternal(ref cmdList, message);
            }

            // The tag overwrites any tag the hook set, and each command is built here, so handlers
            // only need to add actions.
            foreach(MessageCommand cmd in cmdList)
            {
                cmd.Tag = tag;
                cmd.Build();
            }

            return cmdList;
        }
    }

}
