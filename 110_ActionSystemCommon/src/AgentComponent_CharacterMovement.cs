/*
 * Drives a networked character. On the owning client, input becomes an acceleration that is
 * simulated locally, saved as a move and sent to the server. The server re-simulates the move and
 * answers with either an acknowledgement or a corrected position and velocity. On the client, an
 * acknowledgement is passed to the prediction data. A correction overwrites Position and sets a
 * flag so the saved moves can be replayed. Replicated positions are folded into a position offset
 * that simulated proxies lerp to zero over time. A separate animator-driven path, Move, handles
 * ground checks, jumping, crouching and animation parameters for the locally controlled character.
 */
using System;
using AgentAttributeInCSharp;
using AgentSystem;
using UnityEngine;

namespace ActionSystemCommon
{
    public class AgentComponent_CharacterMovement : AgentComponentBase
    {
        public float RotateSpeed = 5;

        /// <summary>
        /// Velocity is recomputed from Acceleration on each step and is not replicated; server
        /// corrections arrive through ClientAdjustPosition instead.
        /// </summary>
        [AgentAttriInProperty(isreplicate = false)] public Vector3 Velocity;
        /// <summary>
        /// Upper bound on acceleration length: ScaleInputAcceleration scales unit input up to it,
        /// and ServerMove clamps client-sent acceleration to it.
        /// </summary>
        [AgentAttriInProperty(isreplicate = false)] public float MaxAcceleration = 50;
        public Vector3 Acceleration;
        public Quaternion q;

        /// <summary>
        /// Set on the server after each movement step and replicated; SmoothCorrection reads it as
        /// the server time of the latest position.
        /// </summary>
        [AgentAttriInProperty(isreplicate = true)] public double ServerLastTransformUpdateTimeStamp;

        protected NetworkPredictionDataClientCharacter ClientPredictionData;
        protected NetworkPredictionDataServerCharacter ServerPredictionData;

        public Vector3 InputVector;
        public float InputHorizen;
        /// <summary>
        /// InputHorizen is the raw turn input for one frame; HorizenInput is that value times 5,
        /// computed in OnUpdate and used by UpdateRoate.
        /// </summary>
        public float HorizenInput;

        /// <summary>
        /// Looks up the component registered as "Transform" on every access; reads give
        /// Vector3.zero and writes are dropped when it is missing or of another type.
        /// </summary>
        public Vector3 Position
        {
            get
            {
                var compBase = Owner.GetAgentComponent("Transform");
                if (compBase != null)
                {
                    var tempComp = compBase as AgentComponent_Transform;
                    if (tempComp != null)
                    {
                        return tempComp.Position;
                    }
                }

                return Vector3.zero;
            }
            set
            {
                var compBase = Owner.GetAgentComponent("Transform");
                if (compBase != null)
                {
                    var tempComp = compBase as AgentComponent_Transform;
                    if (tempComp != null)
                    {
                        tempComp.Position = value;
                    }
                }
            }
        }

        [AgentAttriInProperty(isreplicate = true)] public bool hasRigidbody = true;

        public Vector3 move;
        public bool crouch;
        public bool jump;

        public Transform transform;

        /// <summary>
        /// Subscribing to delRepPosition routes replicated positions into the smoothing path. The
        /// ground-check distance is saved here so airborne handling can restore it after a jump
        /// shortens it.
        /// </summary>
        public override void Awake()
        {
            var compBase = Owner.GetAgentComponent("Transform");
            if (compBase != null)
            {
                var tempComp = compBase as AgentComponent_Transform;
                tempComp.delRepPosition += OnRep_ReplicatePosition;
            }
            else
            {
                LogInfo("Agent has not Transform component", LogType.Warning);
            }

            m_OrigGroundCheckDistance = m_GroundCheckDistance;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }


        /// <summary>
        /// Largest allowed distance, in world units, between the server's position and the position
        /// the client reports before the server sends a correction instead of an acknowledgement.
        /// </summary>
        public static float MaxDistance = 10;

        /// <summary>
        /// Created on first use and kept for the component's lifetime, so the null checks after it
        /// do not trigger.
        /// </summary>
        private NetworkPredictionDataServerCharacter GetPredictionDataServer()
        {
            if (ServerPredictionData == null)
            {
                ServerPredictionData = new NetworkPredictionDataServerCharacter();
            }

            return ServerPredictionData;
        }

        [AgentAttriInFunction(LuaAccess = LUAACCESSTYPE.PublicAccess)]
        public void OnRep_ReplicatePosition(Vector3 position)
        {
            Vector3 oldPos = Vector3.zero;
            if (Owner == null || Owner.agentObj == null)
            {
                return;
            }

            oldPos = Owner.agentObj.transform.position;

            Debug.Log("OldLoation="+oldPos+"; NewLocation="+Position);
            SmoothCorrection(oldPos, position);
        }

        [AgentAttriInFunction(LuaAccess = LUAACCESSTYPE.PublicAccess, FuncNetPro = FUNCNETPRO.Client)]
        public void ClientAdjustPosition(double TimeStamp, Vector3 NewLocation, Vector3 NewVelocity)
        {
            NetworkPredictionDataClientCharacter ClientData = GetPredictionDataClient();
            if (ClientData == null)
            {
                return;
            }

            int MoveIndex = ClientData.GetSavedMoveIndex(TimeStamp);
            if (MoveIndex == -1)
            {
                Debug.Log("ClientAdjustPosition could not found move for TimeStamp=" + TimeStamp);
                return;
            }

            ClientData.AckMove(MoveIndex);
            Velocity = NewVelocity;
            
            Position = NewLocation;
            UpdateMovement(Position);
            ClientData.bUpdatePosition = true;
        }

        /// <summary>
        /// Runs on the server in every OnUpdate; a TimeStamp of 0 or less means nothing is pending.
        /// After sending, TimeStamp is reset to 0, so each verdict goes out once.
        /// </summary>
        private void SendClientAdjustment()
        {
            NetworkPredictionDataServerCharacter ServerData = GetPredictionDataServer();
            if (ServerData == null )
            {
                return;
            }

            if (ServerData.PendingAdjustment.TimeStamp <= 0)
            {
                return;
            }

            if (ServerData.PendingAdjustment.bAckGoodMove)
            {
                RemoteCall("ClientAckGoodMove",ServerData.PendingAdjustment.TimeStamp);
            }
            else
            {
                RemoteCall("ClientAdjustPosition",ServerData.PendingAdjustment.TimeStamp , ServerData.PendingAdjustment.NewLoc, ServerData.PendingAdjustment.NewVel);
            }

            ServerData.PendingAdjustment.TimeStamp = 0;
            ServerData.PendingAdjustment.bAckGoodMove = false;
        }

        /// <summary>
        /// True when the client's reported position is more than MaxDistance away. With MaxDistance
        /// 10, a 12-unit gap triggers a correction and a 9-unit gap an acknowledgement.
        /// </summary>
        private bool ServerCheckClientError(Vector3 ClientPosition)
        {
            var distance = Vector3.Distance(Position, ClientPosition);
            if (distance > MaxDistance)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Records the verdict that SendClientAdjustment sends later: either a correction carrying
        /// the server's Position and Velocity, or a good-move ack. Both are tagged with the
        /// client's timestamp so the client can find its saved move.
        /// </summary>
        private void ServerMoveHandleClientError(double ClientTimeStamp, float DeltaTime, Vector3 Accel,
            Vector3 ClientLoc)
        {
            NetworkPredictionDataServerCharacter ServerData = GetPredictionDataServer();
            if (ServerData == null)
            {
                return;
            }

            if (ServerCheckClientError( ClientLoc))
            {
                ServerData.PendingAdjustment.NewLoc = Position;
                ServerData.PendingAdjustment.NewVel = Velocity;
                ServerData.PendingAdjustment.TimeStamp = ClientTimeStamp;
                ServerData.PendingAdjustment.bAckGoodMove = false;
                ServerData.LastUpdateTime = SavedMoveCharacter.GetTimeStamp();
            }
            else
            {
                ServerData.PendingAdjustment.TimeStamp = ClientTimeStamp;
                ServerData.PendingAdjustment.bAckGoodMove = true;
            }
        }

        /// <summary>
        /// Shared by the server's re-simulation of client moves and the client's replay after a
        /// correction, so both run the same PerformMovement step.
        /// </summary>
        private void MoveAutonomous(double ClientTimeStamp, float DeltaTime, Vector3 NewAccel)
        {
            Acceleration = NewAccel;
            PerformMovement(DeltaTime);
        }

        [AgentAttriInFunction(LuaAccess = LUAACCESSTYPE.PublicAccess, FuncNetPro = FUNCNETPRO.Server)]
        public void ServerMove(double TimeStamp, Vector3 InAccel, Vector3 ClientLoc,Quaternion ClientRot)
        {
            NetworkPredictionDataServerCharacter ServerData = GetPredictionDataServer();
            if (ServerData == null)
            {
                return;
            }

            float DeltaTime = ServerData.GetServerMoveDeltaTime(TimeStamp);

            Console.WriteLine("ServerMove:TimeStamp={0}, Acceleration={1}, ClientLoc={2}, DeltaTime={3}, ClientRot={4}",
                TimeStamp, InAccel, ClientLoc, DeltaTime, ClientRot);

            ServerData.CurrentClientTimeStamp = TimeStamp;
            ServerData.ServerTimeStamp = SavedMoveCharacter.GetTimeStamp();

            ServerData.ServerTimeStampLastServerMove = ServerData.ServerTimeStamp;

            InAccel = Vector3.ClampMagnitude(InAccel, MaxAcceleration);

            if (DeltaTime > 0)
            {
                MoveAutonomous(TimeStamp, DeltaTime, InAccel);
            }

            ServerMoveHandleClientError(TimeStamp, DeltaTime, Acceleration, ClientLoc);
        }

        [AgentAttriInFunction(LuaAccess = LUAACCESSTYPE.PublicAccess, FuncNetPro = FUNCNETPRO.Client)]
        public void ClientAckGoodMove(double TimeStamp)
        {
            NetworkPredictionDataClientCharacter ClientData = GetPredictionDataClient();
            if (ClientData == null)
            {
                return;
            }

            int MoveIndex = ClientData.GetSavedMoveIndex(TimeStamp);
            if (MoveIndex == -1)
            {
                Debug.Log("ClientAckGoodMove could not found move for TimeStamp=" + TimeStamp +
                          ", Saved moves=" + ClientData.SavedMoves.Count);
                return;
            }

            ClientData.AckMove(MoveIndex);
        }

        public void PerformMovement(float DeltaTime)
        {
            Position = Position + Velocity * DeltaTime;
            UpdateComponentVelocity(DeltaTime);
            UpdateMovement(Position);
            UpdateRoate(HorizenInput);

            if (AgentSystem.AgentSystem.singleton.bServer)
            {
                ServerLastTransformUpdateTimeStamp = SavedMoveCharacter.GetTimeStamp();
            }
        }

        /// <summary>
        /// Velocity is replaced, not accumulated: Acceleration (50,0,0) with DeltaTime 0.1 gives
        /// Velocity (5,0,0) whatever the previous velocity was.
        /// </summary>
        public void UpdateComponentVelocity(float DeltaTime)
        {
            //根据加速度算速度
            Velocity = Acceleration * DeltaTime;
        }

        /// <summary>
        /// Created on first use and kept for the component's lifetime.
        /// </summary>
        private NetworkPredictionDataClientCharacter GetPredictionDataClient()
        {
            if (ClientPredictionData == null)
            {
                ClientPredictionData = new NetworkPredictionDataClientCharacter();
            }

            return ClientPredictionData;
        }

        /// <summary>
        /// Client-side prediction step: a saved move is created and filled, simulated locally with
        /// its own DeltaTime, and stored for acknowledgement or replay. It is then sent to the
        /// server with the resulting Position and the GameObject's rotation, so the server can
        /// compare positions.
        /// </summary>
        public void ReplicateMoveToServer(float DeltaTime)
        {
            NetworkPredictionDataClientCharacter ClientData = GetPredictionDataClient();
            if (ClientData == null)
            {
                return;
            }

            var NewMove = ClientData.CreateSaveMove();
            if (NewMove == null)
            {
                return;
            }

            NewMove.SetMoveFor(DeltaTime, Acceleration, ClientData);
            PerformMovement(NewMove.DeltaTime);
            if (ClientData.SavedMoves != null)
            {
                ClientData.SavedMoves.Add(NewMove);
            }

            q = Owner.agentObj.transform.rotation;

            RemoteCall("ServerMove", NewMove.TimeStamp, Acceleration, Position,q);
        }

        /// <summary>
        /// Touches the GameObject only when the position actually differs, caching the Rigidbody
        /// and Animator on the way. When a Rigidbody exists the transform is left alone, so the new
        /// location is not written to the GameObject.
        /// </summary>
        public void UpdateMovement(Vector3 NewLocation)
        {
            if (Owner == null || Owner.agentObj == null)
            {
                return;
            }

            if (!Owner.agentObj.transform.position.Equals(NewLocation))
            {

                if (!m_Rigidbody)
                {
                    m_Rigidbody = Owner.agentObj.GetComponent<Rigidbody>();
                }

                if (!m_Animator)
                {
                    m_Animator = Owner.agentObj.GetComponent<Animator>();
                }

                if (!m_Rigidbody)
                {
                    Owner.agentObj.transform.position = NewLocation;
                }

            }
        }

        /// <summary>
        /// Skipped whenever an Animator is cached. The angle is Time.deltaTime times the input, in
        /// degrees: InputHorizen 1 becomes HorizenInput 5, which turns 5 degrees per second.
        /// </summary>
        public void UpdateRoate(float horizentalInput)
        {
            if (Owner==null||Owner.agentObj==null)
            {
                return;
            }
            if (m_Animator!=null)
            {
                return;
            }

            if (horizentalInput!=0)
            {
                Owner.agentObj.transform.Rotate(Vector3.up*Time.deltaTime*horizentalInput);
            }
        }

        /// <summary>
        /// Double-precision helpers for the smoothing timestamps.
        /// </summary>
        private double Clamp(double value, double min, double max)
        {
            if (value < min)
            {
                value = min;
            }
            else if (value > max)
            {
                value = max;
            }

            return value;
        }

        private double Min(double a, double b)
        {
            if (a < b)
            {
                return a;
            }

            return b;
        }

        private double Max(double a, double b)
        {
            if (a < b)
            {
                return b;
            }

            return a;
        }

        /// <summary>
        /// The jump (old minus new) is added to PositionOffset. When Position already holds the new
        /// location, the drawn position Position + offset starts at the old one, and
        /// SmoothClientPosition then lerps the offset to zero. The timestamp handling below sets
        /// how long that lerp takes.
        /// </summary>
        public void SmoothCorrection(Vector3 OldLocation, Vector3 NewLocation)
        {
            bNetworkSmoothingComplete = false;
            NetworkPredictionDataClientCharacter ClientData = GetPredictionDataClient();
            if (ClientData == null)
            {
                return;
            }

            Vector3 LocDiff = OldLocation - NewLocation;
            ClientData.PositionOffset += LocDiff;

            ClientData.OriginalPositionsOffset = ClientData.PositionOffset;


            double CurClientTime = ClientData.SmoothingClientTimeStamp;
            double OldServerTime = ClientData.SmoothingServerTimeStamp;
            // A client stamp that is ahead of the server stamp is pulled halfway back: client 1200
            // and server 1000 give 1100.
            if (ClientData.SmoothingClientTimeStamp > ClientData.SmoothingServerTimeStamp)
            {
                double averageTime = (CurClientTime + ClientData.SmoothingServerTimeStamp) * 0.5;
                ClientData.SmoothingClientTimeStamp = averageTime;
            }


            ClientData.SmoothingServerTimeStamp = ServerLastTransformUpdateTimeStamp;

            // A LastCorrectionTime of 0 marks the first correction; both stamps are aligned, so
            // ServerDeltaTime comes out as 0.
            if (ClientData.LastCorrectionTime == 0)
            {
                ClientData.SmoothingClientTimeStamp = ClientData.SmoothingServerTimeStamp;
                OldServerTime = ClientData.SmoothingServerTimeStamp;
            }

            float ServerDeltaTime = (float) (ClientData.SmoothingServerTimeStamp - OldServerTime);
            // The smoothing window is the larger of two move steps and 1.25 times the server gap.
            // With server stamps 1000 then 1100 and a smaller move term, the window is 125, the
            // client stamp is clamped into [975, 1100], and LastCorrectionDelta becomes how far it
            // still lags.
            float MinSmoothedDeltaTime = Mathf.Max(ClientData.MaxMoveDeltaTime * 2,
                ServerDeltaTime * 1.25f);
            ClientData.SmoothingClientTimeStamp = Clamp(ClientData.SmoothingClientTimeStamp,
                ClientData.SmoothingServerTimeStamp - MinSmoothedDeltaTime, ClientData.SmoothingServerTimeStamp);
            ClientData.LastCorrectionDelta =
                (float) (ClientData.SmoothingServerTimeStamp - ClientData.SmoothingClientTimeStamp);
            ClientData.LastCorrectionTime = SavedMoveCharacter.GetTimeStamp();
        }

        /// <summary>
        /// SMALL_NUMBER decides whether a correction has any smoothing time. KINDA_SMALL_NUMBER is
        /// the tolerance for a finished lerp and for treating velocity as zero.
        /// </summary>
        public static float SMALL_NUMBER = 1e-8f;
        public static float KINDA_SMALL_NUMBER = 1e-4f;

        /// <summary>
        /// Advances the client stamp and maps how far it lags behind the server stamp to a lerp
        /// fraction. With TargetDelta 100 and a lag of 50, LerpPercent is 0.5, so half the offset
        /// is gone. The client stamp may run at most 0.15 times TargetDelta past the server's,
        /// which caps LerpPercent at 1.15.
        /// </summary>
        public void SmoothClientPosition(float DeltaTime)
        {
            NetworkPredictionDataClientCharacter ClientData = GetPredictionDataClient();
            if (ClientData == null)
            {
                return;
            }

            // Stamps advance by 1000 times DeltaTime on each call.
            ClientData.SmoothingClientTimeStamp += 1000 * DeltaTime;
            float LerpPercent = 0;
            float MaxLerpPercent = 1 + 0.15f;

            float TargetDelta = ClientData.LastCorrectionDelta;
            if (TargetDelta > SMALL_NUMBER)
            {
                float MaxDelta = 0.150f * TargetDelta;
                ClientData.SmoothingClientTimeStamp = Min(ClientData.SmoothingClientTimeStamp,
                    ClientData.SmoothingServerTimeStamp + MaxDelta);

                float CurrentDelta = (float) (ClientData.SmoothingServerTimeStamp - ClientData.SmoothingClientTimeStamp);
                float CurrentSmoothTime = TargetDelta - CurrentDelta;
                LerpPercent = Mathf.Clamp(CurrentSmoothTime / TargetDelta, 0, MaxLerpPercent);
                Debug.Log("SmoothingServerTimeStamp=" + ClientData.SmoothingServerTimeStamp +
                          ", SmoothingClientTimeStamp=" + ClientData.SmoothingClientTimeStamp +
                          ", CurrentSmoothTime=" + CurrentSmoothTime + ", TargetDelta=" + TargetDelta +
                          ", LerpPercent=" + LerpPercent);
            }
            else
            {
                // No smoothing time exists, so the lerp counts as finished at once.
                LerpPercent = 1f;
            }


            // Before the lerp is almost complete the offset is interpolated toward zero.
            if (LerpPercent >= 1 - KINDA_SMALL_NUMBER)
            {
                // A stationary character snaps to the target and ends smoothing; a moving one
                // keeps lerping until LerpPercent reaches MaxLerpPercent.
                if (Velocity.magnitude < KINDA_SMALL_NUMBER)
                {
                    ClientData.PositionOffset = Vector3.zero;
                    ClientData.SmoothingClientTimeStamp = ClientData.SmoothingServerTimeStamp;
                    bNetworkSmoothingComplete = true;
                }
                else
                {
                    ClientData.PositionOffset = Vector3.Lerp(ClientData.OriginalPositionsOffset, Vector3.zero,
                        LerpPercent);
                    bNetworkSmoothingComplete = LerpPercent >= MaxLerpPercent;
                }
            }
            else
            {
                ClientData.PositionOffset = Vector3.Lerp(ClientData.OriginalPositionsOffset, Vector3.zero,
                    LerpPercent);
            }


            // The drawn location is the authoritative Position plus the remaining offset.
            UpdateMovement(Position + ClientData.PositionOffset);
        }

        /// <summary>
        /// Cleared by SmoothCorrection and set once the offset is done; SimulatedMovement stops
        /// smoothing while it is true.
        /// </summary>
        public bool bNetworkSmoothingComplete;

        public void SimulatedMovement(float DeltaTime)
        {
            if (!bNetworkSmoothingComplete)
            {
                SmoothClientPosition(DeltaTime);
            }
        }

        /// <summary>
        /// Consumes the flag set by ClientAdjustPosition, so replay happens once per correction. It
        /// runs MoveAutonomous for every move still in SavedMoves, rebuilding the predicted
        /// position on top of the corrected one.
        /// </summary>
        public void ClientUpdatePositionAfterServerUpdate()
        {
            NetworkPredictionDataClientCharacter ClientData = GetPredictionDataClient();
            if (ClientData == null)
            {
                return;
            }

            if (!ClientData.bUpdatePosition)
            {
                return;
            }

            ClientData.bUpdatePosition = false;

            if (ClientData.SavedMoves.Count <= 0)
            {
                Console.WriteLine("ClientUpdatePositionAfterServerUpdate No saved moves to replay");
                return;
            }


            for (int i = 0; i < ClientData.SavedMoves.Count; i++)
            {
                var SavedMove = ClientData.SavedMoves[i];
                MoveAutonomous(SavedMove.TimeStamp, SavedMove.DeltaTime, SavedMove.Acceleration);
            }
        }

        /// <summary>
        /// Input is clamped to length 1, then scaled by MaxAcceleration: with 50, (2,0,0) gives
        /// (50,0,0) and (0.5,0,0) gives (25,0,0).
        /// </summary>
        private Vector3 ScaleInputAcceleration(Vector3 InputAcceleration)
        {
            return MaxAcceleration * Vector3.ClampMagnitude(InputAcceleration, 1f);
        }

        [AgentAttriInFunction(LuaAccess = LUAACCESSTYPE.PublicAccess)]
        public override void OnUpdate(double DeltaTime)
        {
            if (AgentSystem.AgentSystem.singleton.bServer)
            {
                SendClientAdjustment();
                return;
            }

            if (Owner.roleType == Agent.RoleType.AutonomousProxy ||
                AgentSystem.AgentSystem.singleton.bStandAlone)
            {
                Acceleration = ScaleInputAcceleration(InputVector);
                HorizenInput = InputHorizen * 5;
                if (Acceleration != Vector3.zero || HorizenInput != 0)
                {
                    bStartReplicateToServer = true;
                }

                // Input is cleared after reading, so it must be supplied again every frame.
                InputVector = Vector3.zero;
                InputHorizen = 0;
                if (bStartReplicateToServer)
                {
                    ReplicateMoveToServer((float)DeltaTime);
                }

                // Replication stops only after a frame with zero acceleration. Because the flag is
                // still set from the previous frame, that zero-acceleration move is sent once
                // before stopping.
                if (Acceleration == Vector3.zero)
                {
                    bStartReplicateToServer = false;
                }

                Move();
            }
            else if (Owner.roleType == Agent.RoleType.SimulatedProxy)
            {
                Debug.Log("roleType="+Agent.RoleType.SimulatedProxy);
                SimulatedMovement((float)DeltaTime);
            }
        }

        private Vector3 m_GroundNormal;
        private float m_TurnAmount;
        private float m_ForwardAmount;
        private const float k_Half = 0.5f;
        public float m_JumpPower = 12f;
        public float m_GravityMultiplier = 1f;
        public float m_GroundCheckDistance = 0.5f;
        private float m_OrigGroundCheckDistance;
        public float m_RunCycleLegOffset = 0.2f;
        public float m_AnimSpeedMultiplier = 1f;
        public float m_MovingTurnSpeed = 360;
        public float m_StationaryTurnSpeed = 180;

        private Rigidbody m_Rigidbody;
        private Animator m_Animator;
        private bool m_IsGrounded;
        private bool m_Crouching;
        private float m_CapsuleHeight;
        private Vector3 m_CapsuleCenter;
        private CapsuleCollider m_Capsule;
        private bool bStartReplicateToServer;

        /// <summary>
        /// Casts downward from 0.1 above the feet over m_GroundCheckDistance. It needs transform
        /// and m_Animator, which Move sets before calling it. Root motion is on only while
        /// grounded.
        /// </summary>
        private void CheckGroundStatus()
        {
            RaycastHit hitInfo;

            if (Physics.Raycast(transform.position + Vector3.up * 0.1f, Vector3.down, out hitInfo,
                m_GroundCheckDistance))
            {
                m_GroundNormal = hitInfo.normal;
                m_IsGrounded = true;
                m_Animator.applyRootMotion = true;
            }
            else
            {
                m_IsGrounded = false;
                m_GroundNormal = Vector3.up;
                m_Animator.applyRootMotion = false;
            }
        }

        /// <summary>
        /// A jump starts only when not crouching and animator layer 0 is in the "Grounded" state.
        /// It sets the vertical velocity to m_JumpPower and shortens the ground check to 0.1, so
        /// the next check is less likely to find the ground at once.
        /// </summary>
        private void HandleGroundedMovement(bool crouch, bool jump)
        {
            if (jump && !crouch)
            {
                if (m_Animator.GetCurrentAnimatorStateInfo(0).IsName("Grounded"))
                {
                    m_Rigidbody.velocity = new Vector3(m_Rigidbody.velocity.x, m_JumpPower, m_Rigidbody.velocity.z);

                    m_IsGrounded = false;
                    m_Animator.applyRootMotion = false;
                    m_GroundCheckDistance = 0.1f;
                }
            }
        }

        /// <summary>
        /// While rising, the check distance is 0.01; once falling, it returns to the value saved in
        /// Awake.
        /// </summary>
        private void HandleAirborneMovement()
        {
            m_GroundCheckDistance = m_Rigidbody.velocity.y < 0 ? m_OrigGroundCheckDistance : 0.01f;
        }

        /// <summary>
        /// Only the m_Crouching flag changes; it stays set only while grounded and crouch is
        /// requested.
        /// </summary>
        private void ScaleCapsuleForCrouching(bool crouch)
        {
            if (m_IsGrounded && crouch)
            {
                if (m_Crouching) return;
                m_Crouching = true;
            }
            else
            {
                m_Crouching = false;
            }
        }

        /// <summary>
        /// runCycle wraps normalizedTime plus m_RunCycleLegOffset into [0,1). For example, 1.4 +
        /// 0.2 gives 0.6, which is past k_Half, so JumpLeg is minus m_ForwardAmount.
        /// </summary>
        private void UpdateAnimator(Vector3 move)
        {
            if (m_Animator == null)
            {
                LogInfo("Animator is null");
                return;
            }

            m_Animator.SetFloat("Forward", m_ForwardAmount, 0.1f, Time.deltaTime);
            m_Animator.SetFloat("Turn", m_TurnAmount, 0.1f, Time.deltaTime);
            m_Animator.SetBool("Crouch", m_Crouching);
            m_Animator.SetBool("OnGround", m_IsGrounded);
            if (!m_IsGrounded)
            {
                m_Animator.SetFloat("Jump", m_Rigidbody.velocity.y);
            }

            float runCycle =
                Mathf.Repeat(m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime + m_RunCycleLegOffset, 1);

            float jumpLeg = (runCycle < k_Half ? 1 : -1) * m_ForwardAmount;
            if (m_IsGrounded)
            {
                m_Animator.SetFloat("JumpLeg", jumpLeg);
            }

            // the anim speed multiplier allows the overall speed of walking/running to be tweaked in the inspector,
            // which affects the movement speed because of the root motion.
            if (m_IsGrounded && move.magnitude > 0)
            {
                m_Animator.speed = m_AnimSpeedMultiplier;
            }
            else
            {
                // don't use that while airborne
                m_Animator.speed = 1;
            }
        }

        /// <summary>
        /// Turn speed is lerped by the forward amount: m_ForwardAmount 0.5 gives 270 degrees per
        /// second, then scaled by m_TurnAmount.
        /// </summary>
        private void ApplyExtraTurnRotation()
        {
            // help the character turn faster (this is in addition to root rotation in the animation)
            float turnSpeed = Mathf.Lerp(m_StationaryTurnSpeed, m_MovingTurnSpeed, m_ForwardAmount);
            transform.Rotate(0, m_TurnAmount * turnSpeed * Time.deltaTime, 0);
        }

        /// <summary>
        /// Fetches the Rigidbody (with rotation frozen on all axes), Animator, transform and
        /// capsule on first use; without a Rigidbody or Animator nothing happens. Reads the move,
        /// crouch and jump fields.
        /// </summary>
        private void Move()
        {
            if (m_Rigidbody == null)
            {
                m_Rigidbody = (Owner.agentObj).GetComponent<Rigidbody>();
                if (m_Rigidbody == null)
                {
                    return;
                }
                m_Rigidbody.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
            }

            if (m_Animator == null)
            {
                m_Animator = (Owner.agentObj).GetComponent<Animator>();
                if (m_Animator == null)
                {
                    return;
                }
            }

            if (transform == null)
            {
                transform = Owner.agentObj.transform;
            }

            if (m_Capsule == null)
            {
                m_Capsule = (Owner.agentObj).GetComponent<CapsuleCollider>();
                if (m_Capsule)
                {
                    m_CapsuleHeight = m_Capsule.height;
                    m_CapsuleCenter = m_Capsule.center;
                }
            }

            // convert the world relative moveInput vector into a local-relative
            // turn amount and forward amount required to head in the desired
            // direction.
            if (move.magnitude > 1f) move.Normalize();

            move = transform.InverseTransformDirection(move);
            CheckGroundStatus();

            move = Vector3.ProjectOnPlane(move, m_GroundNormal);
            // After projection onto the ground plane, a move along local +x gives m_TurnAmount π/2
            // and m_ForwardAmount 0, and straight ahead gives 0 and 1.
            m_TurnAmount = Mathf.Atan2(move.x, move.z);
            m_ForwardAmount = move.z;

            ApplyExtraTurnRotation();

            // control and velocity handling is different when grounded and airborne:
            if (m_IsGrounded)
            {
                HandleGroundedMovement(crouch, jump);
            }
            else
            {
                HandleAirborneMovement();
            }

            // Runs after the ground handling, so crouching uses this frame's m_IsGrounded; the
            // headroom check can then force crouching back on.
            ScaleCapsuleForCrouching(crouch);
            PreventStandingInLowHeadroom();


            UpdateAnimator(move);
        }

        /// <summary>
        /// Casts a sphere of half the capsule radius upward from the rigidbody's position over the
        /// cached capsule height; any hit keeps the character crouched.
        /// </summary>
        private void PreventStandingInLowHeadroom()
        {
            // prevent standing up in crouch-only zones
            if (!m_Crouching && m_Capsule != null)
            {
                Ray crouchRay = new Ray(m_Rigidbody.position + Vector3.up * m_Capsule.radius * k_Half, Vector3.up);
                float crouchRayLength = m_CapsuleHeight - m_Capsule.radius * k_Half;
                if (Physics.SphereCast(crouchRay, m_Capsule.radius * k_Half, crouchRayLength, Physics.AllLayers,
                    QueryTriggerInteraction.Ignore))
                {
                    m_Crouching = true;
                }
            }
        }
    }
}
