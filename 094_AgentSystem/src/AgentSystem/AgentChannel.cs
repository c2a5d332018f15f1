/*
 * Replicates one agent's properties and RPCs over a player connection. On the server, OnUpdate
 * limits sends to the agent's NetUpdate interval and calls ReplicateProperty. ReplicateProperty
 * diffs properties against a snapshot, adds properties held back in the retry cache, and queues
 * one PROPERTY message per property on the connection. SendBarrier marks the end of the initial
 * data, after which properties also carry their notify function names. On the receiving side,
 * PreProcessMessage turns decoded protocols into property or action objects and ProcessMessage
 * applies them to the bound agent. SetChannelAgent and StartReplicateProperty must run before the
 * first replication pass.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AgentSystem
{
    public class AgentChannel : ChannelBase
    {
        /// <summary>
        /// Agent this channel replicates, set by SetChannelAgent, whose NetUpdate becomes the send
        /// interval.
        /// </summary>
        public Agent agent;
        /// <summary>
        /// Holds Lua-table properties whose referenced agent's channel is not ready yet. It stays
        /// null until StartReplicateProperty runs, and ReplicateProperty needs it to be non-null.
        /// </summary>
        public AgentPropRepCache repPropCache = null;
        public AgentRPCCache rpcCache = null;
        /// <summary>
        /// Minimum time between two replication passes, in AgentSystem.GetTimeStamp units. With the
        /// default of 0, every server update sends.
        /// </summary>
        double frequency = 0;
        /// <summary>
        /// Snapshot of the last sent properties, given to GetDiffPropList so only changes go out.
        /// SendBarrier clears it.
        /// </summary>
        List<AgentPropertyBase> ProperysBackup = null;
        /// <summary>
        /// Stays true until a barrier is sent or received. While it is true, properties go out
        /// without notify function names.
        /// </summary>
        bool unSyncInitData = true;
        double curTime = 0;
        double lastUpdateTime = 0;

        public AgentChannel() : base() 
        {
            rpcCache = new AgentRPCCache();
            ProperysBackup = new List<AgentPropertyBase>();
        }

        /// <summary>
        /// Only the server sends. For example, with frequency 0.1 and lastUpdateTime 5.0, a call at
        /// 5.05 does nothing, and a call at 5.1 replicates and sets lastUpdateTime to 5.1.
        /// DeltaTime is only passed along.
        /// </summary>
        public override void OnUpdate(double DeltaTime)
        {
            if (connection.netManager.isServer)
            {
                curTime = AgentSystem.GetTimeStamp();
                if (curTime - lastUpdateTime >= frequency)
                {
                    lastUpdateTime = curTime;
                    ReplicateProperty(DeltaTime);
                }
            }
        }

        public void SetChannelAgent(Agent inAgent)
        {
            this.agent = inAgent;
            // The interval is copied once, so a later change to agent.NetUpdate has no effect here
            // until SetChannelAgent is called again.
            this.frequency = agent.NetUpdate;
        }

        public void StartReplicateProperty()
        {
            // Replaces the cache, which drops any property still waiting in the old one.
            this.repPropCache = new AgentPropRepCache();
        }

        //自动跳过lua表中不需要网络同步的属性
        public void ReplicateProperty(double DeltaTime)
        {
            // Sends nothing while channel creation is pending or the agent is being destroyed. The
            // snapshot is left unchanged in that case.
            if (inCreate || agent.bPendingDestroy)
            {
              return;
            }

            // Connections with a logged-in controller skip agents that the controller reports as
            // not network relevant. Connections without a controller do not do this check.
            if (connection.playerControlor != null && !connection.playerControlor.IsNetRelevantFor(agent))
            {
                return;
            }

            try
            {
                List<AgentPropertyBase> newList = null;
                // listNew holds the changed properties and newList the new full snapshot. The
                // snapshot is replaced only when something changed.
                List<AgentPropertyBase> listNew = agent.GetDiffPropList(ProperysBackup, out newList);
                if (listNew.Count > 0)
                {
                    ProperysBackup = newList;
                }

                // Drains the retry cache. Each held property either expires once MAX_KEEP_TIME has
                // passed since it was cached, or moves to listNew to be tried again in this pass.
                LinkedList<AgentPropertyBase> list = this.repPropCache.GetCacheProp();
                LinkedListNode<AgentPropertyBase> node = list.First;
                while (node != null)
                {
                    AgentPropertyBase pro = node.Value;
                    // The next node is read before Remove, because removing a value unlinks its
                    // node from the list.
                    LinkedListNode<AgentPropertyBase> nextNode = node.Next;
                    if (AgentSystem.GetTimeStamp() - pro.cacheTime >= AgentPropertyBase.MAX_KEEP_TIME)
                    {//丢弃
                        list.Remove(pro);
                        node = nextNode;
                        continue;
                    }
                    else
                    {
                        listNew.Add(pro);
                        list.Remove(pro);
                        node = nextNode;
                    }
                }

                if (listNew.Count > 0)
                {
                    foreach (AgentPropertyBase prop in listNew)
                    {
                        PropertyProtocol protocol = new PropertyProtocol();
                        protocol.channelId = chIndex;
                        protocol.isLuaProperty = prop.bLuaProperty;
                        ValueProtocol name = ValueProtocol.CastObjToProtocol(prop.name);
                        ValueProtocol value = null;
                        protocol.notifyNameLength = 0;
                        // Notify names are sent only after the barrier. They are encoded as UTF-16
                        // so that PreProcessMessage can decode them with Encoding.Unicode.
                        if (prop.notifyFunc != null && !unSyncInitData)
                        {
                            byte[] tmpNotifyName = System.Text.Encoding.Unicode.GetBytes(prop.notifyFunc);
                            protocol.notifyNameLength = tmpNotifyName.Length;
                            protocol.notifyName = tmpNotifyName;
                        }
                      
                        Console.Write("Server: Connect_id={4, -6}, Agent_Class={0, -16}, Agent_id={1}, channel_id={2}, property name={3}, type={5}", agent.className, agent.id, chIndex, prop.name.ToString(), connection.connectID, prop.Ctype);

                        // Lua-table values may reference another agent, so they need extra checks
                        // before sending.
                        if (prop.Ctype == PROPERTY_TYPE.LUATABLE)
                        {
                            MyLuaTable myLuaTable = MyLuaTable.CastMyLuaTable((NLua.LuaTable)prop.pValue);
                            if (connection.CheckSubAgentBuildChannel(myLuaTable))//子Agent（即Agent引用，非Agent属性值）要做特殊处理
                            {
                                // When the connection accepts the table, it is serialized as is.
                                value = ValueProtocol.CastObjToProtocol(myLuaTable);
                            }
                            else
                            {
                                AgentChannel agentChannel = null;
                                // Falls through to the send step when the table has no agent id
                                // (0) or when that agent's channel exists and has finished
                                // creation. Otherwise the property waits.
                                if (myLuaTable.agentId == 0 || (connection.agentChannelMap.TryGetValue(myLuaTable.agentId, out agentChannel) && !agentChannel.inCreate))
                                {//lua table没有关联Agent，或者Agent的channel已经创建
                                }
                                else
                                {//等到agent发来的channel消息到达时，调用agent.InitRepDataCompleted()才会开始同步数据
                                 //这样保证了agent属性在网络复制时接收端的执行顺序，同步的属性在agent.InitRepDataCompleted()时会得到处理
                                 //agent同名属性处理不当可能会导致错乱，属性值类型应该可以支持一维、二维表等结构
                                    if (AgentSystem.singleton.manager.GetAgentById(myLuaTable.agentId).className == AgentClass.playerControlName)
                                    {//主控角色会用到该属性，由于玩家还没有登录，AgentPropertyHandle还不存在，跳过这些属性没关系
                                        // Properties that belong to the player controller are
                                        // dropped for this pass without being cached.
                                        continue;
                                    }
                                    // The cache time is stamped now so expiry is counted from this
                                    // pass. The next pass checks the property again.
                                    prop.cacheTime = AgentSystem.GetTimeStamp();
                                    repPropCache.AddToCache(prop);
                                    continue;
                                }
                            }
                        }
                        else
                        {
                            value = ValueProtocol.CastObjToProtocol(prop.pValue);
                        }
                        // Each message pairs the property name with its value and is tagged
                        // PROPERTY/RPATE on this channel's index.
                        protocol.protocol = new KeyValuePair<ValueProtocol, ValueProtocol>(name, value);
                        byte first = (byte)MessageType.PROPERTY;
                        byte second = (byte)eProperty.RPATE;
                        MessageProtocol message = new MessageProtocol(first, second, this.chIndex, protocol);
                        SendMessage(message);
                    }
                }

            }
            catch (CircularException ce)
            {//循环引用
                // A circular reference found while serializing closes the whole connection, not
                // just this channel.
                AgentSystem.printException("检测到循环引用: {0}", ce.ToString());
                this.connection.CloseConnection();
            }
        }

        public void SendBarrier()
        {
            // Only the first call does anything. Later calls return because unSyncInitData is
            // already false.
            if (!unSyncInitData)
            {//如果加载战斗场景（含玩家），可能会进来多次
                return;
            }

            // Clears the snapshot, so the next diff compares against an empty list.
            ProperysBackup.Clear();
            PropertyProtocol protocol = new PropertyProtocol();
            protocol.channelId = this.chIndex;
            byte first = (byte)MessageType.PROPERTY;
            byte second = (byte)eProperty.BARRIER;
            MessageProtocol message = new MessageProtocol(first, second, this.chIndex, protocol);
            SendMessage(message);
            Console.WriteLine("Server: Agent_id={0}, channel_id={1} SendBarrier", this.agent.id, chIndex);
            unSyncInitData = false;
        }

        /// <summary>
        /// Static decoder for received protocols. RPATE becomes an AgentLuaProperty or
        /// AgentCProperty, and RPC becomes an AgentLuaAction or AgentCAction. Any other type
        /// returns null. Strings are read as UTF-16, matching the sender.
        /// </summary>
        public static object PreProcessMessage(byte type, IPerProcessProtocol protocol)
        {
            if (type == (byte)eProperty.RPATE)
            {
                PropertyProtocol ppProtocol = protocol as PropertyProtocol;
                AgentPropertyBase ret = null;
                if (ppProtocol.isLuaProperty)
                {
                    ret = new AgentLuaProperty();
                }
                else
                {
                    ret = new AgentCProperty();
                }
                KeyValuePair<ValueProtocol, ValueProtocol> kv = ppProtocol.protocol;
                ret.bLuaProperty = ppProtocol.isLuaProperty;
                ret.Ctype = (PROPERTY_TYPE)kv.Value.type;
                ret.name = System.Text.Encoding.Unicode.GetString(kv.Key.value);
                ret.notifyFunc = System.Text.Encoding.Unicode.GetString(ppProtocol.notifyName);
                ret.pValue = kv.Value.CastToObj();
                return ret;
            }
            else if (type == (byte)eAction.RPC)
            {
                RPCProtocol rpc = protocol as RPCProtocol;
                bool bLuaAction = rpc.isLuaAction;
                AgentActionBase ret = null;
                if (bLuaAction)
                {
                    ret = new AgentLuaAction();
                }
                else
                {
                    ret = new AgentCAction();
                }
                ret.funcName = System.Text.Encoding.Unicode.GetString(rpc.funcName);
                Console.WriteLine("RPC run: function name=" + ret.funcName);
                // Parameters keep their order and wire type. Each one is turned back into an
                // object and added to the action.
                for (int i = 0; i < rpc.listParams.Count; ++i)
                {
                    ValueProtocol vp = rpc.listParams[i];
                    arg rArg = new arg();
                    rArg.type = (PROPERTY_TYPE)vp.type;
                    rArg.value = vp.CastToObj();
                    ret.AddArg(rArg.type, rArg.value);
                }
                Console.WriteLine();
                return ret;
            }
            return null;
        }

        public void ProcessMessage(byte type, object preProcessMsg)
        {
            // Messages for an agent pending destruction are ignored, and so is a barrier.
            if (this.agent.bPendingDestroy)
            {
                return;
            }

            if (type == (byte)eProperty.BARRIER)
            {
                // The receiving side flips the same flag that the sender flipped in SendBarrier,
                // then lets the agent handle the properties it has collected.
                this.unSyncInitData = false;
                this.agent.InitRepDataCompleted();
                Console.WriteLine("Client: Agent_id={0}, channel_id={1} InitRepDataCompleted", this.agent.id, chIndex);
                return;
            }
            else if (type == (byte)eProperty.RPATE)
            {
                AgentPropertyBase append = preProcessMsg as AgentPropertyBase;
                append.Owner = agent;

                MyLuaTable myLuaTable = append.pValue as MyLuaTable;
                if (myLuaTable != null)
                {
                    // A Lua-table reference is resolved through this connection before the
                    // property change is applied.
                    append.pValue = myLuaTable.GetTrueValue(this.connection);
                }

                append.DoPropertyChg();

                return;
            }
            else if (type == (byte)eAction.RPC)
            {
                AgentActionBase rpcAction = preProcessMsg as AgentActionBase;
                rpcAction.Owner = agent;
                for (int i = 0; i < rpcAction.args.Count; i++)
                {
                    MyLuaTable myLuaTable = rpcAction.args[i].value as MyLuaTable;
                    if (myLuaTable != null)
                    {
                        // The element is copied out, changed and stored back, which updates the
                        // list whether arg is a struct or a class.
                        arg tmpArg = rpcAction.args[i];
                        tmpArg.value = myLuaTable.GetTrueValue(this.connection);
                        rpcAction.args[i] = tmpArg;
                    }
                }
                rpcAction.Invoke();
            }
        }

        /**
         * 发送信息的顶层接口
         * */
        public void SendMessage(MessageProtocol message)
        {
            // Only queues the message on the connection; sending happens when the connection
            // processes its queue.
            connection.EnqueueMessage(message);
        }

        public static RPCProtocol PreProcessRPC(AgentActionBase agentAction)
        {
            // Static encoder for an action. funcName is set only when the name encodes to at least
            // one byte; otherwise the length stays 0. Arguments are serialized in list order.
            string funcName = agentAction.funcName;
            List<arg> Params = agentAction.args;
            RPCProtocol rpcProtocol = new RPCProtocol();
            rpcProtocol.agentId = agentAction.Agentid;
            rpcProtocol.isLuaAction = agentAction.bLuaAction;
            byte[] tmpFuncName = System.Text.Encoding.Unicode.GetBytes(funcName);
            rpcProtocol.funcNameLength = tmpFuncName.Length;
            if (rpcProtocol.funcNameLength > 0)
            {
                rpcProtocol.funcName = tmpFuncName;

            }
            Console.Write("Params: ");
            foreach (arg pArg in Params)
            {
                ValueProtocol vp = ValueProtocol.CastObjToProtocol(pArg.value);
                rpcProtocol.listParams.Add(vp);
            }

            return rpcProtocol;
        }

        public void RemoteProcedureCall(RPCProtocol rpcProtocol)
        {
            // Uses the same relevance check as property replication, so agents the player cannot
            // see get no RPCs.
            if (connection.playerControlor != null && !connection.playerControlor.IsNetRelevantFor(agent))
            {
                return;
            }

            byte first = (byte)MessageType.ACTION;
            byte second = (byte)eAction.RPC;

            MessageProtocol message = new MessageProtocol(first, second, this.chIndex, rpcProtocol);
            SendMessage(message);
        }
    }
}
