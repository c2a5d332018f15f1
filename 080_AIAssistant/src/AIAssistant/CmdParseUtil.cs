/*
 * Splits one incoming Command into several MessageCommands, one for each priority group of its
 * semantics. ParseExternalActionList reads the semantics, and SortByPriority groups them by
 * priority string, with a blank priority counted as 999. It orders the groups from the lowest
 * number to the highest. BuildMessageCommandList writes each group back into the message and lets
 * CommandUtility build a MessageCommand from it. The commands are appended to the caller's list in
 * that order.
 */
using MessageCommandFrame;
using System.Collections.Generic;

namespace AIAssistant
{
    public class CmdParseUtil
    {

        /// <summary>
        /// 解析动作列表
        /// </summary>
        /// <param name="commandList"></param>
        /// <param name="message"></param>
        public static void ParseExternalActionList(ref List<MessageCommand> commandList, Command message)
        {
            List<CommandSemantic> aimContents = message.CommandMsg.GetSemantics();
            List<List<CommandSemantic>> listPriority = new List<List<CommandSemantic>>();
            SortByPriority(ref listPriority, aimContents);
            //使用有优先级的语义列表转换成新的独立命令
            BuildMessageCommandList(ref commandList, listPriority, message);
        }

        /// <summary>
        /// 根据优先级排序
        /// </summary>
        /// <param name="listPriority"></param>
        /// <param name="listCommandSemantic"></param>
        public static void SortByPriority(ref List<List<CommandSemantic>> listPriority, List<CommandSemantic> listCommandSemantic)
        {
            // Keys are the raw priority strings, so "5" and "05" form separate groups even though
            // both parse to 5.
            Dictionary<string, List<CommandSemantic>> listPrioritySource = new Dictionary<string, List<CommandSemantic>>();
            //统计出有优先级数值的 CommandSemantic
            foreach (CommandSemantic semantic in listCommandSemantic)
            {
                string sPriority = semantic.GetPriority();
                if (string.IsNullOrEmpty(sPriority))
                {
                    // A blank priority joins the same group as an explicit "999".
                    sPriority = "999";
                }
                List<CommandSemantic> listSemantic;
                listPrioritySource.TryGetValue(sPriority, out listSemantic);
                if (listSemantic == null)
                {
                    listSemantic = new List<CommandSemantic>();
                    listPrioritySource.Add(sPriority, listSemantic);
                }
                listSemantic.Add(semantic);
            }
            //使优先级列表从高到低排序
            while (listPrioritySource.Count > 0)
            {
                //找出优先级最小(最高优先)的列表
                string sPriority = "10000";
                // While sKey is empty, the first non-empty group is taken without parsing, so the
                // starting value 10000 is never compared.
                string sKey = "";
                // The lowest number wins. For example, groups 2, 5 and 999 come out as 2, 5, 999.
                // A group whose first item has no priority counts as 999. A non-numeric
                // priority makes int.Parse throw FormatException.
                foreach (var pair in listPrioritySource)
                {
                    if (pair.Value.Count > 0)
                    {
                        string sTemp = pair.Value[0].GetPriority();
                        if (string.IsNullOrEmpty(sTemp))
                        {
                            sTemp = "999";
                        }
                        if (string.IsNullOrEmpty(sKey) || int.Parse(sTemp) < int.Parse(sPriority))
                        {
                            sPriority = sTemp;
                            sKey = pair.Key;
                        }
                    }
                    else
                    {
                        // Removing an entry ends the enumeration at once with break, which keeps
                        // the foreach from continuing over a changed dictionary; the while loop
                        // then starts a new pass.
                        listPrioritySource.Remove(pair.Key);
                        break;
                    }
                }
                //存储并移除
                if (!string.IsNullOrEmpty(sKey))
                {
                    // Inside a group, the semantics keep their input order.
                    listPriority.Add(listPrioritySource[sKey]);
                    listPrioritySource.Remove(sKey);
                }
            }
        }

        /// <summary>
        /// 构建语义命令列表
        /// </summary>
        /// <param name="commandList"></param>
        /// <param name="listPriority"></param>
        /// <param name="msgTotal"></param>
        public static void BuildMessageCommandList(ref List<MessageCommand> commandList, List<List<CommandSemantic>> listPriority, Command msgTotal)
        {
            foreach (List<CommandSemantic> list in listPriority)
            {
                // Before each parse, SetSemantics replaces the message's semantics with one group,
                // so each MessageCommand is built from that group alone.
                Command msg = msgTotal;
                msg.CommandMsg.SetSemantics(list);
                MessageCommand cmdPerform = new MessageCommand();
                CommandUtility.ParseExternalAction(ref cmdPerform, msg);
                commandList.Add(cmdPerform);
            }
        }
    }
}
