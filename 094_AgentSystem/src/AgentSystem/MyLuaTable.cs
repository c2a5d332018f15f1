using System;
using System.Collections.Generic;
using System.IO;
using NLua;

namespace AgentSystem
{
    /// <summary>
    /// A Lua table as it goes over the network: an agent's table goes as a reference to the agent (its channel on
    /// the connection), any other table as its key/value pairs, sub-tables again as MyLuaTable.
    /// </summary>
    public class MyLuaTable
    {
        /// <summary>0 for a plain table; the agent's id for an agent's table (-1 once received: known by channel only).</summary>
        public int agentId;
        /// <summary>The channel of the agent on the connection, set once that channel is built.</summary>
        public int channelId;
        public Dictionary<object, object> lt = new Dictionary<object, object>();

        public static MyLuaTable CastMyLuaTable(LuaTable table)
        {
            MyLuaTable my = new MyLuaTable();
            Agent agent = table[Agent.AgentLuaKey] as Agent;
            if (agent != null)
            {
                my.agentId = agent.id;
                return my;
            }
            foreach (KeyValuePair<object, object> item in table)
            {
                LuaTable sub = item.Value as LuaTable;
                object value = sub != null ? CastMyLuaTable(sub) : item.Value;
                // Lua integers come as long; they go as INT32, the type the protocol has.
                if (value is long)
                {
                    value = (int)(long)value;
                }
                my.lt[item.Key is long ? (object)(int)(long)item.Key : item.Key] = value;
            }
            return my;
        }

        /// <summary>AGENT: the channel index; LUATABLE: the pair count, then each key and value as a ValueProtocol.</summary>
        public ValueProtocol CastToValueProto()
        {
            ValueProtocol vp = new ValueProtocol();
            using (MemoryStream ms = new MemoryStream())
            {
                BinaryWriter writer = new BinaryWriter(ms);
                if (agentId != 0)
                {
                    vp.type = (byte)PROPERTY_TYPE.AGENT;
                    writer.Write(channelId);
                }
                else
                {
                    vp.type = (byte)PROPERTY_TYPE.LUATABLE;
                    writer.Write(lt.Count);
                    foreach (KeyValuePair<object, object> item in lt)
                    {
                        writer.Write(ValueProtocol.CastObjToProtocol(item.Key).ToBytes());
                        writer.Write(ValueProtocol.CastObjToProtocol(item.Value).ToBytes());
                    }
                }
                writer.Flush();
                vp.value = ms.ToArray();
            }
            vp.length = vp.value.Length;
            return vp;
        }

        public static object GetLuaTable(ValueProtocol vp)
        {
            MyLuaTable my = new MyLuaTable();
            if (vp.type == (byte)PROPERTY_TYPE.AGENT)
            {
                my.agentId = -1;
                my.channelId = BitConverter.ToInt32(vp.value, 0);
                return my;
            }
            int count = BitConverter.ToInt32(vp.value, 0);
            int index = 4;
            for (int i = 0; i < count; i++)
            {
                ValueProtocol key = ValueProtocol.FromBytes(vp.value, index);
                index += key.totalSize;
                ValueProtocol value = ValueProtocol.FromBytes(vp.value, index);
                index += value.totalSize;
                my.lt[key.CastToObj()] = value.CastToObj();
            }
            return my;
        }

        /// <summary>The Lua value on this side: the agent's table found by its channel, or a new table of the pairs.</summary>
        public object GetTrueValue(PlayerConnection connection)
        {
            if (agentId != 0)
            {
                AgentChannel channel = channelId >= 0 && channelId < connection.channels.Length ? connection.channels[channelId] as AgentChannel : null;
                return channel == null || channel.agent == null ? null : channel.agent.insTable;
            }
            LuaTable table = TableFactory.CreateTable();
            foreach (KeyValuePair<object, object> item in lt)
            {
                MyLuaTable sub = item.Value as MyLuaTable;
                table[item.Key] = sub != null ? sub.GetTrueValue(connection) : item.Value;
            }
            return table;
        }
    }
}
