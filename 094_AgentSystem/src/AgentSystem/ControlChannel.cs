/*
 * Handles agent lifecycle messages, which are always sent on channel 0. On the server,
 * ServerCreateAgentChannel creates and registers an agent channel, then sends CREATE_AGENT with
 * the class name, global name, owner and channel index. The client's ProcessMessage creates the
 * agent and a channel at that same index, then replies CREATE_SUCCESS with the index.
 * DESTROY_AGENT carries a 4-byte channel index; the client removes that channel and destroys its
 * agent.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace AgentSystem
{
    public class ControlChannel : ChannelBase
    {
        public enum ControlType : byte
        {
            CREATE_AGENT = 0,           //请求创建一个Actor，成功或失败都应有返回通知
            CREATE_CONTROL = 1,         //请求创建玩家控制器
            CREATE_SUCCESS = 2,         //允许创建信道
            CREATE_FAILED = 3,          //拒绝创建信道
            DESTROY_AGENT = 4,          //删除Actor
        }

        public override void OnUpdate(double DeltaTime)
        {

        }

        public void SendMessage(MessageProtocol message)
        {
            connection.EnqueueMessage(message);
        }

        public AgentChannel ServerCreateAgentChannel(Agent agent)
        {
            AgentChannel channel = (AgentChannel)this.connection.CreateChannel(ChannelType.CHTYPE_AGENT, -1);
            // The agent must be bound before StartReplicateProperty, because replication reads the
            // agent's NetUpdate and state.
            channel.SetChannelAgent(agent);
            channel.StartReplicateProperty();
            // The map is keyed by agent id, which is how ReplicateProperty finds a referenced
            // agent's channel.
            this.connection.agentChannelMap[agent.id] = channel;
            // The server channel stays in creation, so ReplicateProperty sends nothing on it until
            // inCreate is cleared.
            channel.inCreate = true;
            Console.WriteLine("Client={4}: Server Create agent:channel={0}, agent_id={1}, classname={2}, agentGlobalName={3}",channel.chIndex,agent.id, agent.className, agent.globalName, connection.connectID);
            ControlProtocol ct = new ControlProtocol();
            byte[] tmpAClassNameBytes = System.Text.Encoding.Unicode.GetBytes(agent.className);
            ct.agentClassNameLen = tmpAClassNameBytes.Length;
            ct.agentClassName = tmpAClassNameBytes;
            ct.channelIndex = channel.chIndex;
            ct.ownerId = agent.GetOwner();
            // The global name length is zero when the agent has no global name.
            ct.agentGlobalNameLen = 0;
            if (agent.globalName != null)
            {
                byte[] tmpGlobalNameBytes = System.Text.Encoding.Unicode.GetBytes(agent.globalName);
                ct.agentGlobalNameLen = tmpGlobalNameBytes.Length;
                ct.agentGlobalName = tmpGlobalNameBytes;
            }
            byte first = (byte)MessageType.CONTROL;
            byte second = (byte)ControlType.CREATE_AGENT;
            MessageProtocol message = new MessageProtocol(first, second, 0, ct);
            SendMessage(message);
            return channel;
        }

        private void CreateAgentCallback(Agent agent, int agentChannelIndex)
        {
            // On the client, the channel takes the index the server chose. It is ready at once, so
            // inCreate is false.
            AgentChannel channel = (AgentChannel)this.connection.CreateChannel(ChannelType.CHTYPE_AGENT, agentChannelIndex);
            channel.SetChannelAgent(agent);
            channel.inCreate = false;
            connection.agentChannelMap[agent.id] = channel;

            byte first = (byte)MessageType.CONTROL;
            byte second = (byte)ControlType.CREATE_SUCCESS;
            // BitConverter writes the index as 4 bytes in machine byte order. DESTROY_AGENT reads
            // its index the same way.
            byte[] bytesChIndex = System.BitConverter.GetBytes(channel.chIndex);
            MessageProtocol message = new MessageProtocol(first, second, 0, bytesChIndex);
            SendMessage(message);
        }

        public void ProcessMessage(byte controlType, int _chIndex, byte[] message)
        {
            if (controlType == (byte)ControlType.CREATE_AGENT)
            {
                ControlProtocol ct = ControlProtocol.FromBytes(message);
                string className = System.Text.Encoding.Unicode.GetString(ct.agentClassName);
                string globalName = System.Text.Encoding.Unicode.GetString(ct.agentGlobalName);
                int agentChannelIndex = ct.channelIndex;
                int ownerId = ct.ownerId;
                Agent agent = AgentSystem.singleton.manager.InstanceOneAgent(className, ownerId, globalName, true);
                agent.InitRoleType(true);
                CreateAgentCallback(agent, agentChannelIndex);
                Console.WriteLine("Client Create agent:channel={0}, classname={1}, agentGlobalName={2}, agent_id={3}, owner_id={4}", agentChannelIndex, agent.className, agent.globalName, agent.id, ownerId);
            }
            else if (controlType == (byte)ControlType.DESTROY_AGENT) {
                Agent agent = null;
                // Messages shorter than an int are ignored.
                if (message == null || message.Length < sizeof(int))
                {
                    return;
                }
                int chIndex = System.BitConverter.ToInt32(message, 0);
                AgentChannel ch = FindAgentChannel(chIndex);
                if (ch != null)
                    agent = ch.agent;
                if (agent != null) {
                    Console.WriteLine("Client: Agent_id = {0} have destroyed", agent.id);
                    // The channel is removed first, then the agent is destroyed in the manager,
                    // then its OnDestroy runs.
                    this.connection.RemoveChannel(chIndex);
                    AgentSystem.singleton.manager.DestroyAgent(agent);
                    agent.OnDestroy();
                    agent = null;
                }
            }
        }
        private AgentChannel FindAgentChannel(int index)
        {
            // Turns an out-of-range index or a missing key into null. A channel that is not an
            // AgentChannel also gives null.
            try
            {
                return connection.channels[index] as AgentChannel;
            }
            catch (ArgumentOutOfRangeException)
            {
                return null;
            }
            catch (IndexOutOfRangeException)
            {
                return null;
            }
            catch (KeyNotFoundException)
            {
                return null;
            }
        }

        public void DestroyAgentFromServer(int chID) {
            byte first = (byte)MessageType.CONTROL;
            byte second = (byte)ControlType.DESTROY_AGENT;
            byte[] bytesChIndex = System.BitConverter.GetBytes(chID);
            // The channel index is the whole payload, matching the 4-byte read in ProcessMessage.
            MessageProtocol message = new MessageProtocol(first, second, 0, bytesChIndex);
            SendMessage(message);
        }
    }
}
