/*
 * Singleton that coordinates networking for either the server or a client. Init chooses the role:
 * the server listens through the linker, and the client connects at once. On the server, other
 * callers add new connections and disconnections to locked lists. OnUpdate on the main loop moves
 * these into clientConnMap, logs in one waiting connection, creates channels for relevant
 * replicated agents, then updates every connection. A client only updates serverConnection. The
 * RPC methods route actions to one connection or to all of them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AgentSystem
{
    public class NetworkManager
    {
        public static NetworkManager Instance
        {
            get
            {
                // Created on first access.
                if (NetworkManager.instance == null)
                {
                    NetworkManager.instance = new NetworkManager();
                }
                return NetworkManager.instance;
            }
        }

        //是否是服务端的标志
        public bool isServer = false;   

        /// <summary>
        /// The client's connection to the server, always created with id 0.
        /// </summary>
        public PlayerConnection serverConnection;   
        #region 数据字段
        //新连接、新断线链接
        private object l_NewConnection = new object();//锁object
        private object l_NewDisConnection = new object();//锁object
        /// <summary>
        /// Filled by AddClientConnection and drained by PorcessConnection, both under
        /// l_NewConnection.
        /// </summary>
        public List<PlayerConnection> NewConnection;
        public List<int> NewDisConnection;


        
        
        private static NetworkManager instance; //主通讯管理类的单例

        /// <summary>
        /// Created only when Init runs as server; it stays null on a client.
        /// </summary>
        private Dictionary<int, PlayerConnection> clientConnMap = null;

        public Queue<LoginBuffer> loginBuffer;

        public ILinkWrapper linker;
        #endregion

        #region 全局参数
        /// <summary>
        /// Defaults that Init always overwrites.
        /// </summary>
        private string ip = "127.0.0.1";     //服务端的IP

        private int port = 8885;             //服务端的端口号

        #endregion

        #region 构造函数

        private NetworkManager()
        {
            
        }
#endregion

        #region 成员 公有方法
        /// <summary>
        /// 初始化通讯管理器
        /// </summary>
        /// <param name="_isServer">是否是服务端</param>
        /// <param name="_ip">IP地址</param>
        /// <param name="_port">端口号</param>
        public void Init(bool _isServer,string _ip = "127.0.0.1", int _port= 9888, ILinkWrapper linker = null)
        {
            // Without a linker, WebSocketWrapper is used. The destroy callback is registered for
            // both roles, but only the server acts on it.
            this.isServer = _isServer;
            this.ip = _ip;
            this.port = _port;
            this.linker = linker;
            if(this.linker == null)
            {
                AgentSystem.PrintWarning("NO LinkWrapper pass to AgentSystem Use WebSocketWrapper");
                this.linker =  new WebSocketWrapper();
            }
            AgentSystem.singleton.manager.cb_delNotifyNetWorkDestroyAgent = DestroyAgentIntance; //通知管理器注册网络销毁角色的事件

            if (isServer)
            {
                // The server lists exist before StartServer, so connections added through
                // AddClientConnection find them.
                NewConnection = new List<PlayerConnection>();
                NewDisConnection = new List<int>();
                clientConnMap = new Dictionary<int, PlayerConnection>();
                loginBuffer = new Queue<LoginBuffer>();

                this.linker?.StartServer(_ip, _port, typeof(PlayerConnection));
            }
            else
            {
                this.ConnectToServer();
            }
        }

        public void ReConnect()
        {
            this.ConnectToServer();
        }

        //连接服务器
        private void ConnectToServer()
        {
            // Each call replaces serverConnection with a new connection with id 0, which is how
            // ReConnect starts over.
            this.serverConnection = new PlayerConnection(0);
            this.linker?.ConnectToServer(ip, port, serverConnection);
        }

        /// <summary>
        /// 通讯的逻辑执行顺序依赖于AgentSystem主循环，所以要把主循环的DT传进来
        /// </summary>
        /// <param name="DeltaTime"></param>
        public void OnUpdate(double DeltaTime)
        {
            // Order matters: new connections enter the map before logins are handled, and logins
            // run before agent replication, so a player logged in this tick is offered agents in
            // the same tick.
            if (isServer)
            {
                //用于处理等待创建和被平常的用户
                PorcessConnection();
                ProcessLogin();
                ReplicateAgents();
                foreach (var item in this.clientConnMap.Values)
                {
                    if (item != null)
                    {
                        item.OnUpdate(DeltaTime);
                    }
                }
            }
            else
            {
                if (serverConnection != null)
                {
                    serverConnection.OnUpdate(DeltaTime);
                }
            }
           
            
        }
        public void DisposeMgr()
        {
            // Drops the server lists and maps and closes the linker. The client only closes the
            // linker.
            if (isServer)
            {//服务器
                //释放数据
                lock (l_NewConnection)
                {
                    NewConnection = null;
                }
                lock (this.l_NewDisConnection)
                {
                    NewDisConnection = null;

                }

                this.clientConnMap = null;
                this.loginBuffer = null;

                this.linker?.Close();
            }
            else
            {//客户端
                this.linker?.Close();
            }

        }

        private void PorcessConnection()
        {
            // New connections are keyed by connectID, so a repeated id replaces the earlier entry.
            // Each is queued for login with the address from delGetip, or null when there is none.
            if (NewConnection.Count > 0)
            {
                lock (l_NewConnection)
                {
                    foreach (var c in NewConnection)
                    {
                        this.clientConnMap[c.connectID] = c;
                        LoginBuffer buffer = new LoginBuffer(c.connectID, c.delGetip?.Invoke());
                        loginBuffer.Enqueue(buffer);

                    }
                    NewConnection.Clear();
                }
            }


            // Disconnected players who were logged in go through PostLogout before removal.
            // Unknown ids are ignored.
            if (this.NewDisConnection.Count > 0)
            {
                lock (this.l_NewDisConnection)
                {
                    foreach (var id in this.NewDisConnection)
                    {
                        if (this.clientConnMap.ContainsKey(id))
                        {


                            PlayerConnection curConn = clientConnMap[id];
                            if (curConn != null && curConn.playerControlor != null)
                            {
                                AgentSystem.singleton.game.PostLogout(curConn.playerControlor);
                            }

                            this.clientConnMap.Remove(id);
                        }
                    }
                    this.NewDisConnection.Clear();
                }
            }

        }

        void ProcessLogin()
        {
            // Handles at most one login per update, so three waiting logins take three updates. An
            // entry whose id is not positive or no longer in the map is dropped.
            if (loginBuffer.Count > 0)
            {
                LoginBuffer buffer = loginBuffer.Dequeue();


                int connId = buffer.id;
                if (connId > 0 && this.clientConnMap.ContainsKey(connId))
                {
                    PlayerConnection curConn = this.clientConnMap[connId];
                    if (curConn != null)
                    {
                        // The control channel must exist before the controller agent is replicated
                        // over it.
                        curConn.ServerCreateControlChannel(connId);
                        curConn.playerControlor = AgentSystem.singleton.game.PostLogin(connId, buffer.address);
                        Log4Net.ActionLogger.Info("Client({0}) login success, IP={1}", connId, buffer.address);
                        this.ReplicatePlayerControll(curConn, curConn.playerControlor);
                    }
                }
            }
        }
       
        #endregion

        #region 服务器函数
        //增加通讯连接
        public void AddClientConnection(PlayerConnection connection)
        {
            // Takes effect on the next OnUpdate.
            lock (this.l_NewConnection)
            {
                this.NewConnection.Add(connection);
            }
        }
        public void RemoveClientConnection(int connectionId)
        {
            // The id is only recorded here; logout and removal happen on the next OnUpdate.
            lock (this.l_NewDisConnection)
            {
                this.NewDisConnection.Add(connectionId);
            }
        }

        public void RemoveServerConnection()
        {
            if (serverConnection != null)
            {
                // Only clears the reference; the linker is not closed.
                serverConnection = null;
            }
        }

        #endregion

        #region Agent的同步

        /// <summary>
        /// 本地销毁角色，服务器端销毁玩家玩控制的角色
        /// </summary>
        /// <param name="agent"></param>
        public void DestroyAgentIntance(Agent agent)
        {
            // Logged on both sides, but only the server closes the agent's channel, keyed by agent
            // id, on every connection.
            Log4Net.ActionLogger.Info("Destroy agent: {0} id ={1} ", agent.className, agent.id);
            //服务器广播本地角色被销毁, 里面可以发送一个特殊的协议来触发
            if (!this.isServer)
            {
                return;
            }

            foreach (var con in this.clientConnMap.Values)
            {
                if (con != null)
                {
                    con.CloseChannel(agent.id);
                }
            }
        }




        //服务器（监听端）开始创建角色，逻辑流程的起点
        public void ReplicatePlayerControll(PlayerConnection connection, Agent agent)
        {
            // Creates the controller's channel on this one connection only.
            connection.ServerCreateAgent(agent);
        }

        //创建一个同步通道
       
        public void ReplicateAgent(Agent agent)
        {
            // Immediate version of the per-agent check in ReplicateAgents. PlayerControl agents
            // are skipped because they are replicated at login.
            if (!this.isServer)
            {
                return;
            }
           
            if (agent == null || agent is PlayerControl)
            {
                return;
            }
            bool bReplicate = agent.bReplicate;

            if (!agent.bPendingDestroy && bReplicate)
            {

                foreach (var con in this.clientConnMap.Values)
                {
                   
                    // A connection gets the agent only when it has a logged-in player, has no
                    // channel for this agent id yet, and the controller finds the agent relevant.
                    if (con != null && //连接已经建立(还没发控制信道的连接0不考虑)
                        con.playerControlor != null && //玩家已经登陆
                        (con.GetChannel(agent.id) == null) && //绑定的agent不存在
                        (con.playerControlor.IsNetRelevantFor(agent))
                        ) //控制的角色和当前类有关系
                    {
                        con.ServerCreateAgent(agent);
                    }
                }
            }
           
        }

        //在每一轮主循环结束后，对全部Agent进行一次检查，决定有没有要进行网络同步的
        public void ReplicateAgents()
        {
            List<Agent> lstAgents = AgentSystem.singleton.manager.listAgent;
            // The count is read once, so agents added during the loop are not visited until the
            // next pass.
            int countAgents = lstAgents.Count;

            for (int i = 0; i < countAgents; i++)
            {
                Agent curAgent = lstAgents[i];
                if (curAgent == null)
                    continue;
                if (curAgent is PlayerControl)
                    continue;
                bool bReplicate = curAgent.bReplicate;

                if (!curAgent.bPendingDestroy && bReplicate)
                {

                    foreach (var con in this.clientConnMap.Values)
                    {

                        if (con != null && //连接已经建立(还没发控制信道的连接0不考虑)
                            con.playerControlor != null && //玩家已经登陆
                            (con.GetChannel(curAgent.id) == null) && //绑定的agent不存在
                            (con.playerControlor.IsNetRelevantFor(curAgent))
                            ) //控制的角色和当前类有关系
                        {
                            con.ServerCreateAgent(curAgent);
                        }
                    }
                }
            }
        }
         

        public void BroadCastCall(AgentActionBase agentAction, FuncNetProp netProp)
        {
            //广播到全部

            foreach (var connection in this.clientConnMap.Values)
            {
                // Goes to every connection in the map, whether or not its player has logged in.
                if (connection != null)
                {
                    connection.InternalRPC(agentAction);
                }
            }
          
        }

        //服务器向指定客户端发送LUARPC请求 RPC必须是具体的一个客户端，不然就乱套了
        public void RemoteProcedureCall(int connectID, AgentActionBase agentAction, FuncNetProp netProp)
        {
            // An unknown or null connection id is ignored.
            PlayerConnection cctionoConn = null;
            if (this.clientConnMap.TryGetValue(connectID, out cctionoConn) && cctionoConn != null)
            {
                cctionoConn.InternalRPC(agentAction);
            }
        }


        //客户端调用服务器LUA的RPC
        public void ServerRPC(AgentActionBase action, FuncNetProp netProp)
        {
            // Ignored when there is no server connection.
            if (serverConnection != null)
            {
                this.serverConnection.InternalRPC(action);
            }
        }

        #endregion

        #region 安全
        public void KickOutPlayer(int connectionId)
        {
            PlayerConnection cctionoConn = null;
            if (this.clientConnMap.TryGetValue(connectionId, out cctionoConn) && cctionoConn != null)
            {
                // Only invokes the connection's kick-out delegate; disconnection is handled
                // through the usual removal path.
                cctionoConn.delKickOut.Invoke();
            }
        }

        #endregion

        public enum FuncNetProp
        {
            Normal = 0,
            RunOnServer = 1,
            RunOnClient = 2,
            Broadcast = 3,
            ReliableRunOnServer = 4,
            ReliableRunOnClient = 5,
            ReliableBroadcast = 6,
        }




      
 
    }
}
