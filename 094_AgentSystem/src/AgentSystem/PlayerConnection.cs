/*
 * Manages one network connection for the agent system. It keeps a fixed table of channels: slot 0
 * is the control channel and agent channels are handed out from an ordered free list. Received
 * bytes arrive through OnMessage and are split into MessageProtocol frames. A worker thread
 * decodes those frames and moves them to a second queue, and OnUpdate drains that queue on the
 * caller's thread and routes each frame to its channel. Outgoing RPCs are held back until their
 * agent's channel is ready, converted to RPCProtocol on a second worker thread, and sent a bounded
 * number per update. ValueProtocol and PropertyProtocol write typed values as a type byte, an
 * int32 length and a payload.
 */
using System;
using System.Collections;
using System.Text;
using System.IO;
using System.Threading;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Log4Net;
using NLua;
using KeraLua;
using UnityEngine;

namespace AgentSystem
{
	public class PlayerConnection : INetMsgNotifyer
	{
		/// <summary>
		/// 创建 channel 数组的长度，最大的长度
		/// </summary>
		public const int MAX_CHANNEL_COUNT = 10240;

		/// <summary>
		/// channels 存储管理chanel的数组
		/// </summary>
		public ChannelBase[] channels;
		/// <summary>
		/// Maps an agent id to its channel; GetChannel, CheckNeedCachedRPC,
		/// CheckSubAgentBuildChannel, ProcessRPCSend and CloseChannel all look agents up here.
		/// </summary>
		public Dictionary<int, AgentChannel> agentChannelMap;

		/// <summary>
		/// 存储已使用的chanel的位置，chanel数组索引，和 agentID 无关
		/// </summary>
		private List<int> cPosInUsed;

		/// <summary>
		/// 存储存储未使用chanel的位置，chanel数组索引，和 agentID 无关
		/// </summary>
		private LinkedList<int> cPosUnUsed;

		/// <summary>
		/// Identifies this connection; on the server it is also the key passed to
		/// RemoveClientConnection.
		/// </summary>
		public int connectID;
		public AgentRPCCache agentRPCcache;
		public PlayerControl playerControlor;

		/// <summary>
		/// Upper bound on each receive queue; frames that arrive while a queue is at this size are
		/// logged and not enqueued.
		/// </summary>
		const int MaxCountInQueue = 500000;
		const int MAX_EXCHANGE_QUEUE_COUNT = 1000000;
		/// <summary>
		/// Static, so the same per-update dispatch limit applies to every connection.
		/// </summary>
		public static int NumberProcessOnOneUpdate = 500;
		private static int _number = 0;
		/// <summary>
		/// Polled by ThreadToProcessUnZipMsg; setting it true in Close makes that loop return.
		/// </summary>
		private bool bThreadUnZipMsOver = false;
		private Thread ThreadUnZipMs;
		/// <summary>
		/// Polled by PreProcessSendMsg; Close sets it to stop the send worker.
		/// </summary>
		private bool bThreadPreProSendMsgOver = false;
		private Thread ThreadPreProSendMsg;
		private MessageProtolMgr MsgSendMgr;
		private Action<byte[]> delSender;

		public GetIPAddress delGetip;
		public Action delKickOut;

		/// <summary>
		/// Reads the NetworkManager singleton on every access, so the role check follows its
		/// current isServer value.
		/// </summary>
		public NetworkManager netManager { get { return NetworkManager.Instance; } }

		/// <summary>
		/// Anonymous connections get a process-wide unique id from getNumber.
		/// </summary>
		public PlayerConnection() : this(getNumber())  // anonymous use
		{
		}

		public PlayerConnection(int _connectID) 
		{
			bThreadUnZipMsOver = false;
			// Both workers start before the channel table exists; they only touch the queues,
			// which field initializers have already created.
			ThreadUnZipMs = new Thread(new ThreadStart(ThreadToProcessUnZipMsg));
			ThreadUnZipMs.Start();

			ThreadPreProSendMsg = new Thread(new ThreadStart(PreProcessSendMsg));
			ThreadPreProSendMsg.Start();
			MsgSendMgr = new MessageProtolMgr(netManager.isServer, this);

			connectID = _connectID;
			channels = new ChannelBase[MAX_CHANNEL_COUNT];
			cPosUnUsed = new LinkedList<int>();
			
			// NOTE: Channle 0 always dedicate to PlayerControl
			for (int i = 1; i < MAX_CHANNEL_COUNT; ++i)
			{
				cPosUnUsed.AddLast(i);
			}

			cPosInUsed = new List<int>();
			agentChannelMap = new Dictionary<int, AgentChannel>();
			agentRPCcache = new AgentRPCCache();
		}

		~PlayerConnection()
		{
			// Only the receive worker is aborted here; the send worker stops through the flag that
			// Close sets.
			if (ThreadUnZipMs != null)
			{
				ThreadUnZipMs.Abort();
			}
		}

		/// <summary>
		/// Order per frame: dispatch received frames, release cached RPCs whose agents are now
		/// ready, send up to Count_OnOneFrameSend queued RPCs, then tick channels. Releasing before
		/// sending lets a freed RPC go out in the same frame if the send worker has converted it by
		/// then.
		/// </summary>
		public void OnUpdate(double DeltaTime)
		{
			if (!netManager.isServer)
				OnClientProcessBuffer();
			else
				OnServerProcessBuffer();

			ProcessRPCCached();
			ProcessRPCSend();

			// Only agent indices are ever added to cPosInUsed, so the control channel in slot 0 is
			// not ticked by this loop.
			for (int i = 0; i < cPosInUsed.Count; i++)
			{
				int idx=cPosInUsed[i];
				if (channels[idx] != null)
					channels[idx].OnUpdate(DeltaTime);
			}
		}

		/// <summary>
		/// Stops the sender first, then raises both worker flags; each worker returns on its next
		/// poll, at most one item or one 1 ms sleep later.
		/// </summary>
		public void Close()
		{
			if (MsgSendMgr != null)
				MsgSendMgr.CloseSender();
			bThreadUnZipMsOver = true;
			bThreadPreProSendMsgOver = true;
			OnClose();
		}

		#region connect static function
		/// <summary>
		/// 产生ID
		/// </summary>
		/// <returns>The number.</returns>
		private static int getNumber()
		{
			// Interlocked.Increment keeps ids unique when connections are created from several
			// threads; the first id returned is 1.
			return Interlocked.Increment(ref _number);
		}
		#endregion

		#region Channel

		// NOTE: Channel.agentID = -1 means: no agent related to the channel
		//		 Channel.inCreate = true means: waiting for creation sync with client
		public ChannelBase GetChannel(int agentID)
		{
			AgentChannel ch = null;
			agentChannelMap.TryGetValue(agentID, out ch);
			return ch;
		}

		/// <summary>
		/// A control channel always goes to slot 0, and any chIndex passed with it is ignored. For
		/// an agent, chIndex -1 takes the lowest free slot. An explicit index is used only if it is
		/// still free; otherwise the method returns null. Example: on a fresh connection two calls
		/// return slots 1 and 2; after RemoveChannel(1), the next call reuses 1.
		/// </summary>
		public ChannelBase CreateChannel(ChannelType chType, int chIndex = -1)
		{
			ChannelBase ch = null;
			switch (chType)
			{
				case ChannelType.CHTYPE_CONTROL:
					ch = new ControlChannel();
					ch.Init(this, 0);
					channels[0] = ch;
					break;
				case ChannelType.CHTYPE_AGENT:
					if (chIndex == -1)
					{
						if (cPosInUsed.Count == MAX_CHANNEL_COUNT)
						{
							ActionLogger.Error("Channel Reach MAX_CHANNEL_COUNT:{0}", MAX_CHANNEL_COUNT);
							return null;
						}
						chIndex = cPosUnUsed.First.Value;
					}
					// Remove returns false when the index is already in use, which leaves ch null.
					if (cPosUnUsed.Remove(chIndex))
					{
						cPosInUsed.Add(chIndex);
						ch = new AgentChannel();
						ch.Init(this, chIndex);
						channels[chIndex] = ch;
					}
					break;
			}
			return ch;
		}

		/// <summary>
		/// Puts chIndex back in front of the first free index larger than it, so the list stays
		/// sorted. Example: with free {3,5}, removing 4 gives {3,4,5}. If no free index is larger,
		/// the method logs an error and changes nothing: the slot stays in use and the channel
		/// object stays in the table.
		/// </summary>
		public void RemoveChannel(int chIndex)
		{
			// insert in order
			LinkedListNode<int> node = cPosUnUsed.First;
			while (node != null)
			{
				if (chIndex < node.Value)
					break;
				node = node.Next;
			}
			if (node == null)
			{
				ActionLogger.Error("RemoveChannel {0} error!", chIndex);
				return;
			}

			cPosUnUsed.AddBefore(node, chIndex);
			cPosInUsed.Remove(chIndex);
			channels[chIndex] = null;
		}
		#endregion

		#region Queue and Dequeue functions
		// because buffer contains incomplete message, so we need a exchange queue to contain it and deal it
		Queue<MessageProtocol> outBuffer = new Queue<MessageProtocol>();

		/// <summary>
		/// 异步客户端接收到消息后先放到的队列
		/// </summary>
		object l_ClientIn = new object();
		object l_ClientInPro = new object();

		/// <summary>
		/// Receive pipeline: parsed frames enter this queue under l_ClientIn. The worker moves
		/// them, after PreProcessMsg, into clientInBufferDequeue under l_ClientInPro, and
		/// OnClientProcessBuffer drains that queue on the update thread.
		/// </summary>
		Queue<MessageProtocol> clientInBufferEnqueue = new Queue<MessageProtocol>();
		Queue<MessageProtocol> clientInBufferDequeue = new Queue<MessageProtocol>();
		object l_ServerIn = new object();
		object l_ServerInPro = new object();
		/// <summary>
		/// Same two-stage pipeline for the server role, guarded by l_ServerIn and l_ServerInPro.
		/// </summary>
		Queue<MessageProtocol> serverInBufferEnqueue = new Queue<MessageProtocol>();
		Queue<MessageProtocol> serverInBufferDequeue = new Queue<MessageProtocol>();
		/// <summary>
		/// RPCs ready to send wait here (under l_rpc) for the send worker, which converts each one
		/// into an RPCProtocol placed in sendQueue (under l_send).
		/// </summary>
		Queue<AgentActionBase> RpcQueue = new Queue<AgentActionBase>();
		object l_rpc = new object();
		Queue<RPCProtocol> sendQueue = new Queue<RPCProtocol>();
		object l_send = new object();
		/// <summary>
		/// Limit on how many RPCs ProcessRPCSend hands to channels per update.
		/// </summary>
		int Count_OnOneFrameSend = 100;

		/// <summary>
		/// 将接受到的数据解析，缓存到clientInBufferEnqueue
		/// </summary>
		/// <param name="buffer"></param>
		public void ClientReceiveInBuffer(byte[] buffer)
		{
			// Splits one received chunk into frames. The header gives the content length. While
			// the remaining bytes cover a header plus that length, a frame is parsed and enqueued,
			// and parsing continues on message.DuoYvBytes, used here as the bytes after that
			// frame. A trailing fragment is not kept for the next call.
			MessageProtocol message = new MessageProtocol();

			int bufferLenth = buffer.Length;
			if (bufferLenth > 0)
			{
				byte[] newBuffer = new byte[0];
				newBuffer = CombineBytes.ToArray(newBuffer, 0, newBuffer.Length,
											 buffer, 0, bufferLenth);

				// A chunk shorter than one header yields no frames and is discarded.
				if (newBuffer.Length < MessageProtocol.headLength)
				{
					ActionLogger.Warning("newBuffer.Length=" + newBuffer.Length + "< 6 \t -> \t continue");
					return;
				}
				message = MessageProtocol.FromBytes(newBuffer);
				int messageLength = message.MessageContentLength;
				// Example: with content length 10, the loop runs only while at least header length
				// plus 10 bytes remain.
				while (newBuffer != null && (newBuffer.Length - MessageProtocol.headLength >= messageLength))
				{
					message = null;
					message = MessageProtocol.FromBytes(newBuffer);

					messageLength = message.MessageContentLength;

					#region In receive buffer 
					// NOTE: the enqueue and swap are actually two steps
					if (clientInBufferEnqueue != null)
					{
						try
						{
							// 首先捕获异常，处理队列过多的，取出在队列中处理
							if (clientInBufferEnqueue.Count < MaxCountInQueue)
							{
								lock (l_ClientIn)
									clientInBufferEnqueue.Enqueue(message);
							}
							else
							{
								ActionLogger.Warning("error: DispatchMessage clientInBuffer message lost ");
							}
						}
						catch (Exception e)
						{
							ActionLogger.Error("error: DispatchMessage catch exception" + e);
						}


					}
					#endregion

					// buffer parse
					newBuffer = message.DuoYvBytes;

					if (newBuffer != null)
					{
						// Fewer bytes than a header remain, so no further frame can be read from
						// this chunk.
						if (newBuffer.Length < MessageProtocol.headLength)
						{
							break;
						}
						else
						{
							messageLength = MessageProtocol.FromBytes(newBuffer).MessageContentLength;
						}
					}
				}

			}
		}

		/// <summary>
		/// 每帧处理一定数量的buffer
		/// </summary>
		void OnClientProcessBuffer()
		{
			// At most NumberProcessOnOneUpdate frames are handled per update; the rest wait in the
			// queue for later frames.
			for (int i = 0; i < NumberProcessOnOneUpdate; i++)
			{
				if (clientInBufferDequeue.Count <= 0)
					break;

				MessageProtocol message = null;
				lock (l_ClientInPro)
					message = clientInBufferDequeue.Dequeue();
				if (message != null)
				{
					ClientDispatchMessage(message);
				}
			}
		}

		/// <summary>
		/// 处理消息队列的Dequeue
		/// </summary>
		public void ClientDispatchMessage(MessageProtocol message)
		{
			// 协议
			byte firstFlag = message.FirstFlag;
			// 子协议，根据firstFlag确定
			byte secondFlag = message.SecondFlag;
			int chId = message.ChannelId;
			int messageContentLength = message.MessageContentLength;
			// A create-channel acknowledgement builds the local control channel in slot 0 and
			// stores the player id from the first four content bytes. Every other control frame is
			// routed to the ControlChannel at chId with its raw content.
			if (firstFlag == (byte)MessageType.CONTROL)
			{
				if (secondFlag == (byte)ControlMessageType.C2C_ACK_CREATECHANNEL)
				{
					// Client create a channel too ...
					CreateChannel((ChannelType)ChannelType.CHTYPE_CONTROL, chId);
					AgentSystem.ConnectionPlayerID = BitConverter.ToInt32(message.MessageContent, 0);
				}
				else
				{
					// 协议C2C_RPC_XXX分配对应的方法去处理
					if (chId < 0 || chId >= channels.Length)
					{
						ActionLogger.Error("ClientDispatchMessage invalid channel {0}", chId);
						return;
					}
					ControlChannel csChannel = channels[chId] as ControlChannel;
					if (csChannel == null)
					{
						ActionLogger.Error("ClientDispatchMessage no control channel {0}", chId);
						return;
					}
					csChannel.ProcessMessage(secondFlag, chId, message.MessageContent);
				}
			}
			else if (firstFlag == (byte)MessageType.AGENT)
			{
				if (chId < 0 || chId >= channels.Length)
				{
					ActionLogger.Error("ClientDispatchMessage invalid channel {0}", chId);
					return;
				}
				AgentChannel csChannel = channels[chId] as AgentChannel;
				if (csChannel == null)
				{
					ActionLogger.Error("ClientDispatchMessage no agent channel {0}", chId);
					return;
				}
				// PreprocessedMsg was filled by PreProcessMsg on the worker thread, so agent
				// frames reach the channel already decoded.
				csChannel.ProcessMessage(secondFlag, message.PreprocessedMsg);
			}
		}

		/// <summary>
		/// Processed buffer and unpacked message (in separate thread). 
		/// Called after either client or server receives a new buffer.
		/// Obtain protocol and put in the client in buffer comparably!
		/// </summary>
		void ThreadToProcessUnZipMsg()
		{
			while (true)
			{
				if (bThreadUnZipMsOver)
					return;
				if (AgentSystem.singleton.bServer)
				{
					while (serverInBufferEnqueue.Count > 0)
					{
						if (bThreadUnZipMsOver)
							return;
						MessageProtocol message = null;

						// protect certain part of codes when multi-thread is running 
						lock (l_ServerIn)
							message = serverInBufferEnqueue.Dequeue();
						if (message != null)
						{
							PreProcessMsg(message);
							lock (l_ServerInPro)
								serverInBufferDequeue.Enqueue(message);
						}
					}
				}
				else
				{
					while (clientInBufferEnqueue.Count > 0)
					{
						if (bThreadUnZipMsOver)
							return;
						MessageProtocol message = null;
						lock (l_ClientIn)
							message = clientInBufferEnqueue.Dequeue();
						if (message != null)
						{
							PreProcessMsg(message);
							lock (l_ClientInPro)
								clientInBufferDequeue.Enqueue(message);
						}
					}
				}
				// Sleeps 1 ms after each full drain, so an idle worker polls roughly once per
				// millisecond.
				Thread.Sleep(1);
			}
		}


		/// <summary>
		/// Pre-processes the message.
		/// </summary>
		/// <param name="message">Message.</param>
		private void PreProcessMsg(MessageProtocol message)
		{
			// 协议
			byte firstFlag = message.FirstFlag;
			// 子协议，根据firstFlag确定
			byte secondFlag = message.SecondFlag;
			if (firstFlag == (byte)MessageType.AGENT)
			{
				if (secondFlag == (byte)AgentMessageType.Property)
				{
					PropertyProtocol protocolMessage = PropertyProtocol.FromBytes(message.MessageContent);
					message.PreprocessedMsg = AgentChannel.PreProcessMessage(secondFlag, protocolMessage);
				}
				else if (secondFlag == (byte)AgentMessageType.RPC)
				{
					RPCProtocol rpcMessage = RPCProtocol.FromBytes(message.MessageContent);
					message.PreprocessedMsg = AgentChannel.PreProcessMessage(secondFlag, rpcMessage);
				}
			}
		}
		/// <summary>
		/// Called after a new buffer arrives and partitions it into message protocols, then put them in the cache queue.
		/// 1. Put any complete message into message queue
		/// </summary>
		/// <param name="buffer">Buffer.</param>
		private void ServerReceiveInBuffer(byte[] buffer)
		{
			MessageProtocol message = new MessageProtocol();

			int bufferLenth = buffer.Length;
			if (bufferLenth > 0)
			{
				var newBuffer = new byte[0];
				newBuffer = CombineBytes.ToArray(newBuffer, 0, newBuffer.Length,
											 buffer, 0, bufferLenth);

				if (newBuffer.Length < MessageProtocol.headLength)
				{
					ActionLogger.Warning("newBuffer.Length=" + newBuffer.Length + "< 6 \t -> \t continue");
					return;
				}
				message = MessageProtocol.FromBytes(newBuffer);
				var messageLength = message.MessageContentLength;

				try
				{
					while (newBuffer != null && (newBuffer.Length - MessageProtocol.headLength) >= messageLength)
					{
						message = null;
						message = MessageProtocol.FromBytes(newBuffer);

						messageLength = message.MessageContentLength;

						#region queueIn
						if (serverInBufferEnqueue != null)
						{
							// Put any complete message into message queue
							if (serverInBufferEnqueue.Count < MaxCountInQueue)
							{
								lock (l_ServerIn)
								{
									serverInBufferEnqueue.Enqueue(message);
								}
							}
							else
							{
								ActionLogger.Warning("error: serverInBufferEnqueue too much message lost count = {0}", serverInBufferEnqueue.Count);
							}
						}
						#endregion

						// buffer parse part
						newBuffer = message.DuoYvBytes;

						if (newBuffer != null)
						{
							if (newBuffer.Length < MessageProtocol.headLength)
							{
								break;
							}
							else
							{
								messageLength = MessageProtocol.FromBytes(newBuffer).MessageContentLength;
							}
						}
					}
				}
				catch (Exception e)
				{
					ActionLogger.Error("error: serverInBufferEnqueue catch exception" + e);
				}
			}
		}

		/// <summary>
		/// 如果聊天室消息队列不为空，则取一条消息，判断当前消息属于哪个消息类型，
		/// 并交给相应的方法处理
		/// </summary>
		void OnServerProcessBuffer()
		{
			// Like the client path, at most NumberProcessOnOneUpdate frames are dispatched per
			// update.
			for (int i = 0; i < NumberProcessOnOneUpdate; i++)
			{
				if (serverInBufferDequeue.Count <= 0)
					break;
				MessageProtocol message = null;
				// protect certain part of code from crashing when multi-thread is accessing
				lock (l_ServerInPro)
					message = serverInBufferDequeue.Dequeue();
				if (message != null)
				{
					ServerDispatchMessage(message);
				}
			}
		}

		/// <summary>
		/// 处理消息队列的Dequeue
		/// </summary>
		private void ServerDispatchMessage(MessageProtocol message)
		{
			// 协议
			byte firstFlag = message.FirstFlag;
			// 子协议，根据firstFlag确定
			byte secondFlag = message.SecondFlag;
			int chId = message.ChannelId;
			int messageContentLength = message.MessageContentLength;

			// server specific protocol types
			if (firstFlag == (byte)MessageType.CONTROL)
			{
				// The client confirms an agent channel by sending its index as the first four
				// content bytes. Clearing inCreate stops CheckNeedCachedRPC and
				// CheckSubAgentBuildChannel from holding back RPCs for the agent on that channel.
				// The server then replicates properties and sends a barrier.
				if (secondFlag == (byte)ControlMessageType.C2C_REQ_NEWAGENT)
				{
					int newAgentChannelId = BitConverter.ToInt32(message.MessageContent, 0);
					if (newAgentChannelId < 0 || newAgentChannelId >= channels.Length)
					{
						ActionLogger.Error("ServerDispatchMessage invalid channel {0}", newAgentChannelId);
						return;
					}
					ChannelBase csChannel = channels[newAgentChannelId];
					if (csChannel != null)
					{
						csChannel.inCreate = false;
						ActionLogger.Info("Connect_id = {0}, Channel({1}) have created", connectID, newAgentChannelId);
						AgentChannel agentChannel = csChannel as AgentChannel;
						if (agentChannel != null)
						{
							agentChannel.ReplicateProperty(0);
							agentChannel.SendBarrier(); // -- Server notifies client of barrier.
						}
					}
				}
			}
			else if (firstFlag == (byte)MessageType.AGENT)
			{
				if (chId < 0 || chId >= channels.Length)
				{
					ActionLogger.Error("ServerDispatchMessage invalid channel {0}", chId);
					return;
				}
				AgentChannel csChannel = channels[chId] as AgentChannel;
				if (csChannel == null)
				{
					ActionLogger.Error("ServerDispatchMessage no agent channel {0}", chId);
					return;
				}
				csChannel.ProcessMessage(secondFlag, message.PreprocessedMsg);
			}
		}
		#endregion

		/// <summary>
		/// Server creates controller
		/// </summary>
		/// <param name="connectID">Connect I.</param>
		public void ServerCreateControlChannel(int connectID)
		{
			ControlChannel ch = (ControlChannel)CreateChannel(ChannelType.CHTYPE_CONTROL);

			byte firstFlag = (byte)MessageType.CONTROL;
			byte secondFlag = (byte)ControlMessageType.C2C_ACK_CREATECHANNEL;
			byte[] message = BitConverter.GetBytes(connectID);
			MessageProtocol mp = new MessageProtocol(firstFlag, secondFlag, ch.chIndex, message);
			this.EnqueueMessage(mp);
		}

		/// <summary>
		/// Returns null until ServerCreateControlChannel has filled slot 0.
		/// </summary>
		public ChannelBase ServerCreateAgent(Agent agent)
		{
			ControlChannel ctrlChannel = (ControlChannel)channels[0];
			if (ctrlChannel != null)
			{
				return ctrlChannel.ServerCreateAgentChannel(agent);
			}
			return null;
		}

		/// <summary>
		/// Returns false while any agent the table refers to lacks a confirmed channel. A table
		/// with a non-zero agentId is checked directly, and on success its channelId is set to that
		/// agent's channel index. A table with agentId 0 is checked through every nested table.
		/// Example: a table with agentId 0 that holds a nested table for agent 7, whose channel is
		/// still inCreate, returns false.
		/// </summary>
		public bool CheckSubAgentBuildChannel(MyLuaTable tb)
		{
			AgentChannel ch = null;    // try to find agent channel
			if (tb.agentId != 0)// 注意agent给client的table，agentid是-1，因为是静态变量
			{
				if (!this.agentChannelMap.TryGetValue(tb.agentId, out ch))
				{
					return false; // Add the RPC to cache queue!
				}
				else if (ch.inCreate)
				{
					// Create new channel, but it's not accepted!
					return false; // Add the RPC to cache queue!
				}
				else
				{
					tb.channelId = ch.chIndex;  // 找到agent创建的channel
					return true;
				}
			}

			// Recursive call
			foreach (KeyValuePair<object, object> item in tb.lt)
			{
				MyLuaTable refTable = item.Value as MyLuaTable;
				if (refTable != null)
				{
					if (!CheckSubAgentBuildChannel(refTable))
				    	return false;
                }
			}
			return true;
		}

			/// <summary>
			/// 检查是否需要rpc缓存
			/// 一般rpc的发送中col，row，channelid都是页面发送可以，但是如果有agent的，如果发送的agent，没有chanelid需要等待
			/// </summary>
			/// <returns><c>true</c> if this instance is wait send the specified agentActionBase; otherwise, <c>false</c>.</returns>
			/// <param name="agentActionBase">Agent action base.</param>
		private bool CheckNeedCachedRPC(AgentActionBase agentActionBase)
		{
			AgentChannel agentChannel = null;    // try to find agent channel
			if (!this.agentChannelMap.TryGetValue(agentActionBase.Agentid, out agentChannel) || agentChannel.inCreate)
			{ // We don't have this agent created, even created, but the cmd not received, cache the rpc command!
				if (agentActionBase.netProp == NetworkManager.FuncNetProp.ReliableRunOnServer ||
					agentActionBase.netProp == NetworkManager.FuncNetProp.ReliableRunOnClient ||
					agentActionBase.netProp == NetworkManager.FuncNetProp.ReliableBroadcast)
				{
					foreach (arg item in agentActionBase.args)
					{
						if (item.type == PROPERTY_TYPE.LUATABLE) // 首先看是否可以发送
						{
							if (!CheckSubAgentBuildChannel(item.value as MyLuaTable))
								return true;
						}
					}
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Entry point for outgoing RPCs: either cache them until their agent is ready or queue
		/// them for the send worker.
		/// </summary>
		public void InternalRPC(AgentActionBase agentAction)
		{
			if (CheckNeedCachedRPC(agentAction))
			{
				agentRPCcache.AddToCache(agentAction);
			}
			else
			{
				lock (l_rpc)
					RpcQueue.Enqueue(agentAction);
			}
		}

		/// <summary>
		/// Walks the cache in insertion order and releases each RPC whose agent is now ready. The
		/// next node is taken before Remove, so unlinking does not break the walk.
		/// </summary>
		void ProcessRPCCached()
		{
			LinkedList<AgentActionBase> cache = agentRPCcache.GetCache();
			LinkedListNode<AgentActionBase> node = cache.First;
			while (node != null)
			{
				if (CheckNeedCachedRPC(node.Value))
				{
					node = node.Next;
				}
				else
				{
					lock (l_rpc)
						RpcQueue.Enqueue(node.Value);
					var lastNode = node;
					node = node.Next;
					cache.Remove(lastNode);
				}
			}
		}

		/// <summary>
		/// Runs on its own thread: converts one RPC per iteration, then sleeps 1 ms. The agent id
		/// is copied onto the RPCProtocol so ProcessRPCSend can find the channel again.
		/// </summary>
		void PreProcessSendMsg()
		{
			while (true)
			{
				if (bThreadPreProSendMsgOver)
					return;
				AgentActionBase rpc = null;
				// 脚本产生的rpc非常快，预处理始终落后！
				if (RpcQueue.Count > 0)
				{
					lock (l_rpc)
						rpc = RpcQueue.Dequeue();
				}
				if (rpc != null)
				{
					// create message and store in corresponding agent
					RPCProtocol rpcMessage = AgentChannel.PreProcessRPC(rpc);
					rpcMessage.agentId = rpc.Agentid;
					lock (l_send)
						sendQueue.Enqueue(rpcMessage);
				}
				Thread.Sleep(1);
			}
		}
		/// <summary>
		/// Each dequeued message uses one unit of the per-frame budget. One whose agent has no
		/// channel in the map is dropped.
		/// </summary>
		void ProcessRPCSend()
		{
			int count = Count_OnOneFrameSend;
			while (sendQueue.Count > 0 && count > 0)
			{
				RPCProtocol rpcMessage = null;
				lock (l_send)
					rpcMessage = sendQueue.Dequeue();
				if (rpcMessage != null)
				{
					count--;

					AgentChannel channel = null;
					if (agentChannelMap.TryGetValue(rpcMessage.agentId, out channel))
						if (channel != null)
							channel.RemoteProcedureCall(rpcMessage);
				}
			}
		}

		#region Send out
		/// <summary>
		/// MsgSendMgr was constructed with this connection as its notifier; outgoing frames are
		/// handed to it here.
		/// </summary>
		public void EnqueueMessage(MessageProtocol message)
		{
			MsgSendMgr.AddMsgProtocol(message);
		}
		/// <summary>
		/// 发送协议
		/// </summary>
		/// <param name="message">协议</param>
		public void SendOutMessage(bool bServer, MessageProtocol message)
		{
			if (message == null)
				return;

			try
			{
				if (bServer)
				{
					delSender?.Invoke(message.ToBytes());
				}
				else
				{
					delSender?.Invoke(message.ToBytes());
				}
			}
			catch (Exception e)
			{
				ActionLogger.Error("Send failed, because of :" + e.Message);
			}
		}
		#endregion

		#region service interface
		/// <summary>
		/// 关闭某个agent
		/// </summary>
		/// <param name="agentId"></param>
		public void CloseChannel(int agentId)
		{
			AgentChannel agentChannel = null;
			if (agentChannelMap.ContainsKey(agentId))
			{
				agentChannel = agentChannelMap[agentId];
			}
			if (agentChannel == null)
			{
				return;
			}

			if (channels.Length > 0)
			{
				ControlChannel control = (ControlChannel)channels[0];
				if (control != null)
				{
					control.DestroyAgentFromServer(agentChannel.chIndex);
				}
			}
		}
		/// <summary>
		/// 关闭链接
		/// </summary>
		public void CloseConnection()
		{
			this.Close();
		}
		#endregion

		#region Connect functions

		/// <summary>
		/// Only the server records the connection with the NetworkManager.
		/// </summary>
		public void OnOpen()
		{
			if (this.netManager.isServer)
			{
				ActionLogger.Info("Client Connect");
				this.netManager.AddClientConnection(this);
			}
		}
		/// <summary>
		/// On the server this closes the sender and unregisters the connection by connectID; on the
		/// client it reports the closed connection to AgentSystem.
		/// </summary>
		public void OnClose()
		{
			if (this.netManager.isServer)
			{
				ActionLogger.Info("Client Close");
				if (MsgSendMgr != null)
					MsgSendMgr.CloseSender();
				this.netManager.RemoveClientConnection(this.connectID);
			}
			else
			{
				ActionLogger.Info("Connect have closed!");
				AgentSystem.singleton.ClientConnectCloseCB();

			}
		}
		/// <summary>
		/// Routes raw received bytes to the framing method for the current role.
		/// </summary>
		public void OnMessage(byte[] msg)
		{
			if (this.netManager.isServer)
				ServerReceiveInBuffer(msg);
			else
				ClientReceiveInBuffer(msg);
		}

		public void RegisterSend(Action<byte[]> sender)
		{
			delSender = sender;
		}
		public void RegisterGetIp(GetIPAddress getIp)
		{
			delGetip = getIp;
		}
		public void RegisterKickout(Action kickOut)
		{
			delKickOut = kickOut;
		}
		#endregion
	}

	/// <summary>
	/// Wire form of one typed value: a type byte, an int32 length, then length bytes.
	/// </summary>
	public class ValueProtocol
	{
		public byte type;
	    public int length;
		public byte[] value = new byte[0];
		public int totalSize
		{
			// Bytes this value occupies when serialized. Example: an int gives 1 + 4 + 4 = 9.
			get { return 1+4+ value.Length; }
		}
		public byte[] ToBytes()
		{
			byte[] data;
			using (MemoryStream ms = new MemoryStream())
			{
				BinaryWriter writer = new BinaryWriter(ms);
				writer.Write(type);
				writer.Write(length);
				// The payload is written only for a positive length, so a zero-length value
				// serializes as just 5 bytes.
				if (length>0)
				{
					writer.Write(value);
				}
				data = ms.ToArray();
				writer.Close();
			}
			return data;
		}

		/// <summary>
		/// Reads at index within a larger buffer. A payload length larger than the remaining bytes
		/// throws ArgumentOutOfRangeException, so callers never read past the buffer.
		/// </summary>
		public static ValueProtocol FromBytes(byte[] buffer, int index = 0)
		{
			ValueProtocol valueProtocol = new ValueProtocol();
			valueProtocol.type = buffer[index++];
			valueProtocol.length = BitConverter.ToInt32(buffer,index);
			index += 4;
			if (valueProtocol.length > 0)
			{
				if (valueProtocol.length > buffer.Length - index)
					throw new ArgumentOutOfRangeException("buffer", "value length exceeds buffer size");
				valueProtocol.value = new byte[valueProtocol.length];
				System.Buffer.BlockCopy(buffer, index, valueProtocol.value, 0, valueProtocol.length);
			}
			return valueProtocol;
		}

		/// <summary>
		/// Rebuilds the runtime value from type and value. An unrecognised type is logged and
		/// yields null.
		/// </summary>
		public object CastToObj()
		{
			object baseObj = null;
			switch ((PROPERTY_TYPE)type)
			{
				case PROPERTY_TYPE.INT32:
                    baseObj = BitConverter.ToInt32(value, 0);
                    Console.Write("; type=" + PROPERTY_TYPE.INT32 + "; value=" + (int)baseObj, true);
					break;
				case PROPERTY_TYPE.BOOL:
                    baseObj = BitConverter.ToBoolean(value, 0);
                    Console.Write("; type=" + PROPERTY_TYPE.BOOL + "; value=" + (bool)baseObj, true);
					break;
				case PROPERTY_TYPE.DOUBLE:
                    baseObj = BitConverter.ToDouble(value, 0);
                    Console.Write("; type=" + PROPERTY_TYPE.DOUBLE + "; value=" + (double)baseObj, true);
					break;
				case PROPERTY_TYPE.SINGLE:
                    baseObj = BitConverter.ToSingle(value, 0);
                    Console.Write("; type=" + PROPERTY_TYPE.SINGLE + "; value=" + (float)baseObj, true);
					break;
				case PROPERTY_TYPE.STRING:
                    baseObj = Encoding.Unicode.GetString(value);
                    Console.Write("; type=" + PROPERTY_TYPE.STRING + "; value=" + (string)baseObj, true);
					break;
				case PROPERTY_TYPE.VECTOR3:
					{
						// The payload is split into three equal parts. Example: length 12 gives
						// three 4-byte floats for x, y and z.
						int itemLength = length / 3;
						byte[] x = new byte[itemLength];
						System.Buffer.BlockCopy(value, 0, x, 0, itemLength);

						byte[] y = new byte[itemLength];
						System.Buffer.BlockCopy(value, itemLength, y, 0, itemLength);
						byte[] z = new byte[itemLength];
						System.Buffer.BlockCopy(value, itemLength * 2, z, 0, itemLength);
						Vector3 tempVector3 = new Vector3(BitConverter.ToSingle(x, 0), BitConverter.ToSingle(y, 0), BitConverter.ToSingle(z, 0));
						baseObj = tempVector3;
						Console.Write("; type="+ PROPERTY_TYPE.VECTOR3 + "; value=(" + tempVector3.x + ", " + tempVector3.y + ", " + tempVector3.z + ")", true);
					}
					break;
				case PROPERTY_TYPE.QUAT:
					{
						// Four equal parts in x, y, z, w order. Example: length 16 gives four
						// 4-byte floats.
						int itemLength = length / 4;

						byte[] x = new byte[itemLength];
						System.Buffer.BlockCopy(value, 0, x, 0, itemLength);

						byte[] y = new byte[itemLength];
						System.Buffer.BlockCopy(value, itemLength, y, 0, itemLength);
						byte[] z = new byte[itemLength];
						System.Buffer.BlockCopy(value, itemLength * 2, z, 0, itemLength);
						byte[] w = new byte[itemLength];
						System.Buffer.BlockCopy(value, itemLength * 3, w, 0, itemLength);

						Quaternion tempQuat = new Quaternion(BitConverter.ToSingle(x, 0), BitConverter.ToSingle(y, 0), BitConverter.ToSingle(z, 0), BitConverter.ToSingle(w, 0));
						baseObj = tempQuat;
						Console.Write("; type=" + PROPERTY_TYPE.QUAT + "; value=(" + tempQuat.x + ", " + tempQuat.y + ", " + tempQuat.z + ", " + tempQuat.w + ")", true);

					}
					break;
				case PROPERTY_TYPE.LUATABLE:
                    baseObj = MyLuaTable.GetLuaTable(this);
					break;
				case PROPERTY_TYPE.AGENT:
                    baseObj = MyLuaTable.GetLuaTable(this);
					break;
				default:
					ActionLogger.Error("CastToObj ERROR CAN NOT FOUND BASE BASE OBJ TYPE BE SURE IT?：" + type);
					break;
			}
			return baseObj;
		}

		/// <summary>
		/// Matches the exact runtime type, so baseObj must not be null, and types such as long or
		/// short fall through to the error branch. That branch returns an empty ValueProtocol with
		/// type 0 and length 0.
		/// </summary>
		public static ValueProtocol CastObjToProtocol(object baseObj)
		{
			ValueProtocol valueProtocol = new ValueProtocol();
			Type type = baseObj.GetType();

			if (type == typeof(int))
			{
				valueProtocol.type = (byte)PROPERTY_TYPE.INT32;
				valueProtocol.length = 4;
				valueProtocol.value = BitConverter.GetBytes((int)baseObj);
			}
			else if (type == typeof(float))
			{
				valueProtocol.type = (byte)PROPERTY_TYPE.SINGLE;
				valueProtocol.length = 4;
				valueProtocol.value = BitConverter.GetBytes((float)baseObj);
			}
			else if (type == typeof(double))
			{
				valueProtocol.type = (byte)PROPERTY_TYPE.DOUBLE;
				valueProtocol.length = 8;
				valueProtocol.value = BitConverter.GetBytes((double)baseObj);
			}
			else if (type == typeof(bool))
			{
				valueProtocol.type = (byte)PROPERTY_TYPE.BOOL;
				valueProtocol.length = 1;
				valueProtocol.value = BitConverter.GetBytes((bool)baseObj);
			}
			else if (type == typeof(string))
			{
				valueProtocol.type = (byte)PROPERTY_TYPE.STRING;
				string stringValue = baseObj.ToString();
				// Strings are UTF-16 via Encoding.Unicode, so length counts bytes. Example: "ab"
				// gives length 4.
				valueProtocol.value = Encoding.Unicode.GetBytes(stringValue);
				valueProtocol.length = valueProtocol.value.Length;
			}
			else if (type == typeof(Vector3))
			{
				Vector3 tempValue = (Vector3)baseObj;
				byte[] x = BitConverter.GetBytes(tempValue.x);
				byte[] y = BitConverter.GetBytes(tempValue.y);
				byte[] z = BitConverter.GetBytes(tempValue.z);
				// Concatenates x, y and z into 12 bytes, the layout that CastToObj splits by
				// length / 3.
				valueProtocol.value = CombineBytes.ToArray(x, 0, x.Length, y, 0, y.Length);
				valueProtocol.value = CombineBytes.ToArray(valueProtocol.value, 0, valueProtocol.value.Length, z, 0, z.Length);
				valueProtocol.type = (byte)PROPERTY_TYPE.VECTOR3;
				valueProtocol.length = valueProtocol.value.Length;
			}
			else if (type == typeof(Quaternion))
			{
				Quaternion tempValue = (Quaternion)baseObj;
				byte[] x = BitConverter.GetBytes(tempValue.x);
				byte[] y = BitConverter.GetBytes(tempValue.y);
				byte[] z = BitConverter.GetBytes(tempValue.z);
				byte[] w = BitConverter.GetBytes(tempValue.w);
				valueProtocol.value = CombineBytes.ToArray(x, 0, x.Length, y, 0, y.Length);
				valueProtocol.value = CombineBytes.ToArray(valueProtocol.value, 0, valueProtocol.value.Length, z, 0, z.Length);
				valueProtocol.value = CombineBytes.ToArray(valueProtocol.value, 0, valueProtocol.value.Length, w, 0, w.Length);
				valueProtocol.type = (byte)PROPERTY_TYPE.QUAT;
				valueProtocol.length = valueProtocol.value.Length;
			}
			else if (type == typeof(MyLuaTable))
			{//table转为byte
				// Lua tables supply their own serialized form and replace the new instance
				// entirely.
				valueProtocol = (baseObj as MyLuaTable).CastToValueProto();
			}
			else
			{
				ActionLogger.Error("CastObjToProtocol ERROR CAN NOT FOUND BASE BASE OBJ TYPE BE SURE IT?：" + type);
			}
			return valueProtocol;
		}
	}

	/// <summary>
	/// Wire form of one property update: channel id, a Lua flag, a length-prefixed notify name,
	/// then an optional key and an optional value, each a ValueProtocol.
	/// </summary>
	public class PropertyProtocol : IPerProcessProtocol
	{
		/// <summary>
		/// 通道id，消息头
		/// </summary>
		public int channelId;
        public bool isLuaProperty;
		public int notifyNameLength;
		public byte[] notifyName = new byte[0];
		public KeyValuePair<ValueProtocol, ValueProtocol> protocol;

		public byte[] ToBytes()
		{
			byte[] data = new byte[0];
			using (MemoryStream ms = new MemoryStream())
			{
				BinaryWriter writer = new BinaryWriter(ms);
				writer.Write(channelId);
                writer.Write(isLuaProperty);
				writer.Write(notifyNameLength);
				if (notifyNameLength>0)
				{
					writer.Write(notifyName);
				}
				// A null key or value is left out, which FromBytes detects by the buffer ending
				// early.
				if (protocol.Key != null)
				{
					writer.Write(protocol.Key.ToBytes());
				}
				if (protocol.Value != null)
				{
					writer.Write(protocol.Value.ToBytes());
				}
				data = ms.ToArray();
				writer.Close();
			}
			return data;
		}

		/// <summary>
		/// Parse errors are logged rather than thrown, so callers can receive a partly filled
		/// object with default fields.
		/// </summary>
		public static PropertyProtocol FromBytes(byte[] buffer)
		{
			int bufferLength = buffer.Length;
			PropertyProtocol propertyProtocol = new PropertyProtocol();
			using (MemoryStream ms = new MemoryStream(buffer))
			{
				BinaryReader reader = new BinaryReader(ms);
				try
				{
					int index = 0;
					propertyProtocol.channelId = reader.ReadInt32();
                    propertyProtocol.isLuaProperty = reader.ReadBoolean();
					propertyProtocol.notifyNameLength = reader.ReadInt32();
					if (propertyProtocol.notifyNameLength > 0)
					{
						if (propertyProtocol.notifyNameLength > ms.Length - ms.Position)
							throw new ArgumentOutOfRangeException("buffer", "notify name length exceeds buffer size");
						propertyProtocol.notifyName = reader.ReadBytes(propertyProtocol.notifyNameLength);
					}

					// Offset of the key within the raw buffer: 4 (channelId) + 1 (bool) + 4 (name
					// length) + name bytes. ValueProtocol.FromBytes works on raw offsets rather
					// than the reader. Example: a 3-byte name puts the key at offset 12; an int
					// key has totalSize 9, so the value starts at 21.
					index = sizeof(int) + 1 + sizeof(int) + propertyProtocol.notifyNameLength;
					ValueProtocol keyProtocol = null;
					ValueProtocol valueProtocol = null;
					// A buffer that ends at this offset leaves both key and value null, and one
					// that ends after the key leaves value null.
					if (buffer.Length > index)
					{
						keyProtocol = ValueProtocol.FromBytes(buffer, index);
						index += keyProtocol.totalSize;//4+byte[]

						if (buffer.Length > index)
						{
							valueProtocol = ValueProtocol.FromBytes(buffer, index);
							index += valueProtocol.totalSize;
						}
					}

					propertyProtocol.protocol = new KeyValuePair<ValueProtocol, ValueProtocol>(keyProtocol, valueProtocol);
				}
				catch (Exception e)
				{
					AgentSystem.printException("AgentChannel.FromBytes()-return PropertyProtocol:{0}", e);
				}
				finally
				{
					reader.Close();
				}
			}
			return propertyProtocol;
		}
	}
}
