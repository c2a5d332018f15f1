/*
 * Mirrors an agent's transform in Position, Rotation and Scale and forwards transform commands to
 * a TransformActions object built over the owner's agentObj. The fields are seeded from the Unity
 * transform in Awake and again in NotifyNewAgentObj, which also drops the cached action object so
 * the next access rebuilds it for the new object. Each setter writes its field first and then
 * applies the change only if an action object can be built. Getters and operations fall back to a
 * zero vector, identity, infinity or null when there is no agent object. Position changes are
 * reported through two delegates.
 */
using System;
using AgentAttributeInCSharp;
using NLua;
using UnityEngine;

namespace ActionSystemCommon
{
    public class AgentComponent_Transform : AgentSystem.AgentComponentBase, ITransformActions
    {
        public delegate void PositionChg(Vector3 newPosition);
        public delegate void RepPosition(Vector3 newPosition);
        public delegate void delPlusValue(int score);

        
        /// <summary>
        /// Its attribute names OnRep_ReplicatePosition as the notify function. ChangePos keeps it
        /// current even when no agent object exists.
        /// </summary>
        [AgentAttriInProperty(isreplicate = true, notifyfuncname = "OnRep_ReplicatePosition")] public Vector3 Position;
        /// <summary>
        /// Marked for replication like Position, with its own notify function name.
        /// </summary>
        [AgentAttriInProperty(isreplicate = true, notifyfuncname = "OnRep_ReplicateRotation")] public Quaternion Rotation;
        /// <summary>
        /// Has no replication attribute, so it only mirrors values set locally or read from the
        /// transform.
        /// </summary>
        public Vector3 Scale;

        /// <summary>
        /// Raised by ChangePos after the transform is updated, and by OnRep_ReplicatePosition.
        /// ChangePos does not raise it when there is no agent object.
        /// </summary>
        public PositionChg delPositionChg;
        /// <summary>
        /// Raised only from OnRep_ReplicatePosition, so a subscriber can tell a replicated position
        /// from a local one.
        /// </summary>
        public RepPosition delRepPosition;
        
        ITransformActions _mActions;
        /// <summary>
        /// Stays null until Owner and its agentObj both exist, then is created once and cached.
        /// NotifyNewAgentObj resets it so it is rebuilt for the new object.
        /// </summary>
        ITransformActions mActions
        {
            get
            {
                if (_mActions == null && Owner != null && Owner.agentObj != null)
                {
                    _mActions = new TransformActions(Owner.agentObj);
                }
                return _mActions;
            }
        }

        public override void Awake()
        {
            // Without an owner or agent object, the fields keep whatever values they already had.
            if (Owner == null || Owner.agentObj == null)
                return;
            Position = Owner.agentObj.transform.position;
            Rotation = Owner.agentObj.transform.rotation;
            Scale = Owner.agentObj.transform.localScale;
        }

        /// <summary>
        /// Re-reads the transform after the agent object changes. The cached _mActions is cleared
        /// so it is rebuilt for the new object.
        /// </summary>
        public override void NotifyNewAgentObj()
        {
            // Cleared before the guard, so a wrapper built over the old object is not reused even
            // when the new agentObj is null.
            _mActions = null;
            if (Owner == null || Owner.agentObj == null)
                return;
            Position = Owner.agentObj.transform.position;
            Rotation = Owner.agentObj.transform.rotation;
            Scale = Owner.agentObj.transform.localScale;
        }

        [AgentAttriInFunction(LuaAccess = LUAACCESSTYPE.OWNER, FuncNetPro = FUNCNETPRO.NONE)]
        public void ChangePos(Vector3 pos)
        {
            // The field is written before the mActions check. With no agent object, the stored
            // value changes while the scene object and delPositionChg are left untouched.
            Position = pos;
            if (mActions == null)
                return;
            mActions.ChangePos(pos);
            if (delPositionChg != null)
                delPositionChg(pos);
        }

        [AgentAttriInFunction(LuaAccess = LUAACCESSTYPE.OWNER, FuncNetPro = FUNCNETPRO.NONE)]
        public void OnRep_ReplicatePosition()
        {
            // Fires for replicated values too, so this listener sees both local and replicated
            // moves. delRepPosition fires after it.
            if (delPositionChg != null)
            {
                delPositionChg(Position);
            }
            
            if (delRepPosition != null)
            {
                delRepPosition(Position);
            }
        }
        
        [AgentAttriInFunction(LuaAccess = LUAACCESSTYPE.OWNER, FuncNetPro = FUNCNETPRO.NONE)]
        public void ChangeRotation(Quaternion rotation)
        {
            // Same order as ChangePos: the field is updated even if the transform cannot be.
            Rotation = rotation;
            if (mActions == null)
                return;
            mActions.ChangeRotation(rotation);
        }

        public Vector3 GetForward()
        {
            // With no agent object, a zero vector is returned, the same value a real zero
            // direction would give.
            if (mActions == null)
                return Vector3.zero;
            return mActions.GetForward();
        }

        public Vector3 GetRight()
        {
            if (mActions == null)
                return Vector3.zero;
            return mActions.GetRight();
        }

        public Vector3 GetUp()
        {
            if (mActions == null)
                return Vector3.zero;
            return mActions.GetUp();
        }

        [AgentAttriInFunction(LuaAccess = LUAACCESSTYPE.OWNER, FuncNetPro = FUNCNETPRO.NONE)]
        public void ChangeScale(Vector3 scale)
        {
            Scale = scale;
            if (mActions == null)
                return;
            mActions.ChangeScale(scale);
        }

        /// <summary>
        /// Unlike the other setters, this moves agentObj directly rather than going through
        /// TransformActions, and it leaves the Position field unchanged. For example, pos = 2 adds
        /// (2, 2, 2) to localPosition.
        /// </summary>
        [AgentAttriInFunction(LuaAccess = LUAACCESSTYPE.OWNER, FuncNetPro = FUNCNETPRO.RUNCLIENT) ]
        public void RunClient(float pos)
        {
            if (Owner == null || Owner.agentObj == null)
                return;
            Console.WriteLine("ChangePos:"+pos,true);
            Owner.agentObj.transform.localPosition += new Vector3(pos, pos, pos);
        }

        public LuaTable GetAgentTb()
        {
            // Returns the owner's Lua instance table.
            return Owner.insTable;
        }

        [AgentAttriInFunction(LuaAccess = LUAACCESSTYPE.OWNER, FuncNetPro = FUNCNETPRO.NONE)]
        public void Show()
        {
            if (mActions == null)
                return;
            mActions.Show();
        }

        [AgentAttriInFunction(LuaAccess = LUAACCESSTYPE.OWNER, FuncNetPro = FUNCNETPRO.NONE)]
        public void Hide()
        {
            if (mActions == null)
                return;
            mActions.Hide();
        }

        [AgentAttriInFunction(LuaAccess = LUAACCESSTYPE.OWNER, FuncNetPro = FUNCNETPRO.NONE)]
        public Vector3 GetPosition()
        {
            if (mActions == null)
                return Vector3.zero;
            return mActions.GetPosition();
        }

        [AgentAttriInFunction(LuaAccess = LUAACCESSTYPE.OWNER, FuncNetPro = FUNCNETPRO.NONE)]
        public Quaternion GetRotation()
        {
            // Identity is the fallback rotation when there is no agent object.
            if (mActions == null)
                return Quaternion.identity;
            return mActions.GetRotation();
        }

        [AgentAttriInFunction(LuaAccess = LUAACCESSTYPE.OWNER, FuncNetPro = FUNCNETPRO.NONE)]
        public Vector3 GetScale()
        {
            if (mActions == null)
                return Vector3.zero;
            return mActions.GetScale();
        }


        [AgentAttriInFunction(LuaAccess = LUAACCESSTYPE.OWNER, FuncNetPro = FUNCNETPRO.NONE)]
        public AgentSystemAction.ActionOperation MoveTo(Vector3 destination, float speed)
        {
            // Null here reaches Lua callers as nil, meaning no operation was started.
            if (mActions == null)
                return null;
            return mActions.MoveTo(destination, speed);
        }

        [AgentAttriInFunction(LuaAccess = LUAACCESSTYPE.OWNER, FuncNetPro = FUNCNETPRO.NONE)]
        public void LookAt(Vector3 target)
        {
            if (mActions == null)
                return;
            mActions.LookAt(target);
        }

        [AgentAttriInFunction(LuaAccess = LUAACCESSTYPE.OWNER, FuncNetPro = FUNCNETPRO.NONE)]
        public void LookAtXZ(Vector3 target)
        {
            if (mActions == null)
                return;
            mActions.LookAtXZ(target);
        }

        [AgentAttriInFunction(LuaAccess = LUAACCESSTYPE.OWNER, FuncNetPro = FUNCNETPRO.NONE)]
        public float Distance(Vector3 target)
        {
            // Positive infinity makes any within-range comparison fail when there is no agent
            // object.
            if (mActions == null)
                return float.PositiveInfinity;
            return mActions.Distance(target);
        }

        [AgentAttriInFunction(LuaAccess = LUAACCESSTYPE.OWNER, FuncNetPro = FUNCNETPRO.NONE)]
        public float DistanceXZ(Vector3 target)
        {
            if (mActions == null)
                return float.PositiveInfinity;
            return mActions.DistanceXZ(target);
        }

        [AgentAttriInFunction(LuaAccess = LUAACCESSTYPE.OWNER, FuncNetPro = FUNCNETPRO.NONE)]
        public AgentSystemAction.ActionOperation RotateTo(Vector3 destination, float angularspeed)
        {
            if (mActions == null)
                return null;
            return mActions.RotateTo(destination, angularspeed);
        }

        [AgentAttriInFunction(LuaAccess = LUAACCESSTYPE.OWNER, FuncNetPro = FUNCNETPRO.NONE)]
        public AgentSystemAction.ActionOperation FadeTo(float destination, float duration)
        {
            if (mActions == null)
                return null;
            return mActions.FadeTo(destination, duration);
        }

        [AgentAttriInFunction(LuaAccess = LUAACCESSTYPE.OWNER, FuncNetPro = FUNCNETPRO.NONE)]
        public AgentSystemAction.ActionOperation FadeOut(float duration)
        {
            if (mActions == null)
                return null;
            return mActions.FadeOut(duration);
        }
    }
}
