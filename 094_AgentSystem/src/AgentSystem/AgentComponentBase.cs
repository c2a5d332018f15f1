/*
 * Defines the base class for C# agent components and the property and action types that deliver
 * replicated changes. AgentComponentBase offers overridable lifecycle hooks and a RemoteCall that
 * asks native Lua callbacks whether a method is sent as an RPC and whether it runs locally.
 * AgentPropertyBase maps a value's .NET type to a PROPERTY_TYPE code and compares properties,
 * using a dictionary backup for plain Lua tables. AgentCProperty writes a changed value into a
 * component field or property found by dotted name; AgentLuaProperty writes it into the owner's
 * Lua instance table. Each can then run a notify function, and AgentLuaAction calls instance
 * functions with the table as self.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AgentAttributeInCSharp;
using System.Reflection;

namespace AgentSystem
{
    /// <summary>
    /// 组件基类
    /// </summary>
    public class AgentComponentBase
    {
        public enum LogType
        {
            normal,
            Warning,
            Error
        }
        /// <summary>
        /// Routes the message to the matching Unity console level; the default is a normal log
        /// entry.
        /// </summary>
        public virtual void LogInfo(string info, LogType type = LogType.normal)
        {
            switch (type)
            {
                case LogType.normal:
                    UnityEngine.Debug.Log(info);
                    break;
                case LogType.Warning:
                    UnityEngine.Debug.LogWarning(info);
                    break;
                case LogType.Error:
                    UnityEngine.Debug.LogError(info);
                    break;
            }
        }

        public Agent Owner;

        public virtual void Awake()
        {
            
        }
        /// <summary>
        /// Receives a Lua function name and its argument list and returns the Lua call's results.
        /// </summary>
        public delegate object[] CallLuaFunc(string name, List<object> args);

        public CallLuaFunc cb_CallLuaFunc;

        public virtual void OnStart()
        {

        }

        public virtual void SetActive(bool bActive = true)
        { }

        public virtual void NotifyNewAgentObj()
        {

        }

        public virtual void OnUpdate(double DeltaTime)
        {

        }

        public virtual void OnFixedUpdate(double DeltaTime)
        {

        }


        public virtual void OnDestroy()
        {

        }

        /// <summary>
        /// The method is looked up by name through reflection. Only a method carrying
        /// AgentAttriInFunction with a FuncNetPro other than Nothing proceeds; nothing happens at
        /// all when _lua is null.
        /// </summary>
        public virtual void RemoteCall(string funcName, params Object[] args)
        {
            MethodInfo mf = this.GetType().GetMethod(funcName);
            AgentAttriInFunction aa = Attribute.GetCustomAttribute(mf, typeof(AgentAttriInFunction)) as AgentAttriInFunction;

            if (null == aa || FUNCNETPRO.Nothing == aa.FuncNetPro)
            {
                return;
            }

            // The component is inserted at index 0 of the copy handed to the native callbacks,
            // while the local Invoke uses the original args without it.
            List<object> tempArgs = new List<object>(args);
            tempArgs.Insert(0, this);

            if (null != AgentSystem.singleton._lua)
            {
                // Sending the RPC and running locally are checked separately, so one call can be
                // sent, run here, both or neither.
                if (1 == KeraLua.Lua.cb_CheckNeedRPC(AgentSystem.singleton._lua.luaState, 1, (byte)aa.FuncNetPro, mf.Name, tempArgs))
                {
                    KeraLua.Lua.cb_RunRPC(AgentSystem.singleton._lua.luaState, 1, (byte)aa.FuncNetPro, "", mf.Name, tempArgs);
                }

                if (1 == KeraLua.Lua.cb_CheckCanExcute(AgentSystem.singleton._lua.luaState, 1, (byte)aa.FuncNetPro, mf.Name, tempArgs))
                {
                    mf.Invoke(this, args);
                }
            }
        }
    }

    public class AgentPropertyBase
    {
        public bool bLuaProperty;
        public Type _pType;

        public System.Object name;
        public System.Type pNameType;
        public PROPERTY_TYPE Ctype;

        public static double MAX_KEEP_TIME = 2000;

        private System.Object _pValue;

        /// <summary>
        /// Setting pType also recomputes Ctype; writing _pType directly leaves Ctype unchanged.
        /// </summary>
        public Type pType
        {
            set
            {
                _pType = value;
                this.SetPropType(value);
            }
            get
            {
                return _pType;
            }
        }

        /// <summary>
        /// Recomputed from pNameType on every read, so it follows the current name type.
        /// </summary>
        public PROPERTY_TYPE NameCtype
        {
            get
            {
                return GetPropType(pNameType);
            }
        }

        public System.Object pValue
        {
            get
            {
                return _pValue;
            }
            set
            {
                _pValue = value;
            }
        }

        /// <summary>
        /// A dictionary copy of a plain Lua table value, which IsEqual compares in place of the
        /// live table objects.
        /// </summary>
        public Dictionary<Object, Object> luaTableBackup = new Dictionary<object, object>();

        public string notifyFunc;

        public Agent Owner;


        public double cacheTime;

        public void SetPropType(Type pType)
        {
            this.Ctype = GetPropType(pType);
        }

        /// <summary>
        /// Matches on the full type name. A type that is not listed, such as System.Int64, gives
        /// None, and two None properties still compare by Equals in IsEqual.
        /// </summary>
        PROPERTY_TYPE GetPropType(Type pType)
        {
            PROPERTY_TYPE ctype = PROPERTY_TYPE.None;

            switch (pType.ToString())
            {
                case "System.Double":
                    ctype = PROPERTY_TYPE.DOUBLE;
                    break;
                case "System.Boolean":
                    ctype = PROPERTY_TYPE.BOOL;
                    break;
                case "System.String":
                    ctype = PROPERTY_TYPE.STRING;
                    break;
                case "NLua.LuaTable":
                    ctype = PROPERTY_TYPE.LUATABLE;
                    break;
                case "System.Single":
                    ctype = PROPERTY_TYPE.SINGLE;
                    break;
                case "UnityEngine.Vector3":
                    ctype = PROPERTY_TYPE.VECTOR3;
                    break;
                case "UnityEngine.Quaternion":
                    ctype = PROPERTY_TYPE.QUAT;
                    break;
                case "System.Int32":
                    ctype = PROPERTY_TYPE.INT32;
                    break;
                default:
                    break;
            }
            return ctype;
        }

        /// <summary>
        /// Names must match first. Non-agent Lua tables are compared by their backups; everything
        /// else by Ctype and Equals on the values.
        /// </summary>
        public static bool IsEqual(AgentPropertyBase a,AgentPropertyBase b)
        {
            if (false == a.name.Equals(b.name))
            {
                return false;
            }

            // Only when both values are non-null tables that are not agents are the backups
            // compared. In every other case, including agent tables, the comparison falls through
            // to Ctype plus object.Equals.
            if(a.Ctype == b.Ctype && a.Ctype == PROPERTY_TYPE.LUATABLE)
            {
                NLua.LuaTable tabA= (NLua.LuaTable)a.pValue;
                NLua.LuaTable tabB = (NLua.LuaTable)b.pValue;

                if (null != tabA && null != tabB)
                {
                    if (false == AgentSystem.singleton.TableIsAgent(tabA) && false == AgentSystem.singleton.TableIsAgent(tabB))
                    {
                        return TableIsEqual(a.luaTableBackup, b.luaTableBackup);
                    }
                }
            }
     

            return (a.Ctype == b.Ctype && object.Equals(a.pValue, b.pValue));
        }

        /// <summary>
        /// Two null dictionaries are equal and one null is not. After counts and keys match, values
        /// are compared, recursing into nested dictionaries. Example: {a=1,b={c=2}} against
        /// {a=1,b={c=2}} returns true.
        /// </summary>
        public static bool TableIsEqual(Dictionary<Object, Object> x, Dictionary<Object, Object> y)
        {
            if (null == y)
            {
                return (null == x);
            }

            if (null == x)
            {
                return false;
            }
            if (x.Count != y.Count)
            {
                return false;
            }

            foreach (Object key in x.Keys)
            {
                if (false == y.ContainsKey(key))
                {
                    return false;
                }
            }

            foreach (Object key in x.Keys)
            {
                if (null != x[key] && null != y[key])
                {
                    // A value of the same runtime type as x, a Dictionary<Object,Object>, is
                    // treated as a nested table and compared recursively; any other value uses
                    // Equals.
                    if (x.GetType() == x[key].GetType())
                    {
                        Dictionary<Object, Object> cx = (Dictionary<Object, Object>)x[key];
                        Dictionary<Object, Object> cy = (Dictionary<Object, Object>)y[key];
                        if (false == TableIsEqual(cx, cy))
                        {
                            return false;
                        }
                    }
                    else
                    {
                        if (false == x[key].Equals(y[key]))
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    if (null == x[key])
                    {
                        return (null == y[key]);
                    }
                    if (null == y[key])
                    {
                        return (null == x[key]);
                    }
                }

            }

            return true;
        }

        /// <summary>
        /// 属性改变以后需要回调下去.
        /// </summary>
        public virtual void DoPropertyChg()
        {
            
        }
    }

    /// <summary>
    /// AgentC属性,不是lua表
    /// </summary>
    internal class AgentCProperty : AgentPropertyBase
    {
        //属性赋值并通知回调
        public AgentCProperty()
        {
            // Marks the value as belonging to a C# component rather than to a Lua table.
            bLuaProperty = false;
        }

        /// <summary>
        /// 属性改变以后需要回调下去.
        /// </summary>
        public override void DoPropertyChg()
        {
            if (null == Owner)
            {
                Log4Net.ActionLogger.Error("the owner is null!");
                return;
            }
            // Everything before the last dot names the component. Example: "Game.Move.speed" gives
            // component "Game.Move" and member "speed"; a name without a dot matches no member.
            string[] split = ((string)name).Split('.');

            string fullName = split[0];
            for ( int i = 1; i < split.Length - 1; i++ )
            {
                fullName += ".";
                fullName += split[i];
            }

            AgentComponentBase acb = Owner.GetComponentByName(fullName);

            if (null != acb)
            {
                foreach (FieldInfo fi in acb.GetType().GetFields())
                {
                    if (fullName + "." + fi.Name == (string)name)
                    {
                        // After the field is set, the notify method is found as a C# action named
                        // by the component's full type name plus notifyFunc. It is then invoked
                        // without arguments on the component of that type name.
                        fi.SetValue(acb, pValue);

                        if (null != notifyFunc && notifyFunc != "")
                        {
                            string compClassName = acb.GetType().FullName;
                            string funcName = compClassName + "." + notifyFunc;

                            AgentCAction act = AgentSystem.singleton.GetCActionByName(funcName);
                            AgentComponentBase tacb = Owner.GetComponentByName(compClassName);

                            act.Memberinfo.Invoke(tacb, null);
                        }                     
                    }
                }
                // Matching properties receive the value too, but no notify function is run for
                // them.
                foreach (PropertyInfo fi in acb.GetType().GetProperties())
                {
                    // Compares the component name plus the property name against the full name.
                    if (fullName + "." + fi.Name == (string)name)
                    {
                        fi.SetValue(acb, pValue, null);
                    }
                }
            }          
        }
    }

    /// <summary>
    /// 脚本函数 动作基类
    /// </summary>
    internal class AgentLuaAction : AgentActionBase
    {
        public AgentLuaAction()
        {
            // Marks the action as a Lua function call rather than a C# method call.
            bLuaAction = true;
        }

        public override void Invoke()
        {
            if (null != Owner)
            {
                NLua.LuaTable tht = Owner.insTable;
                NLua.LuaFunction func = tht[funcName] as NLua.LuaFunction;
                if (null == func)
                {
                    Log4Net.ActionLogger.Warning("Lua No function call");
                    return;
                }
                
                List<object> argList = new List<object>();
                // The instance table is passed first, so the Lua function receives it as self, as
                // with a colon call.
                argList.Add(tht);
                     
                foreach (arg aArg in args)
                {
                    argList.Add(aArg.value);
                }

                // A Lua error is logged with the agent class and function name and is not
                // rethrown.
                try
                {
                    func.Call(argList.ToArray());
                }
                catch (Exception e)
                {
                    Log4Net.ActionLogger.Error("AgentLuaAction Agent:{0} funcName{1} Invoke ex:{2}", Owner.className, funcName, e.ToString());
                }



            }
        }

    }

    /// <summary>
    /// 脚本函数 属性基类
    /// </summary>
    internal class AgentLuaProperty : AgentPropertyBase
    {
        public AgentLuaProperty()
        {
            // Marks the value as one that lives in the owner's Lua instance table.
            bLuaProperty = true;
        }

        /// <summary>
        /// 属性改变以后需要回调下去.
        /// </summary>
        public override void DoPropertyChg()
        {
            if (null != this.Owner) 
            {
                // An Agent value is stored as that agent's instance table, so Lua code sees a
                // table rather than the C# object.
                Agent ag = pValue as Agent;
                if (null != ag)
                {
                    Owner.insTable[name.ToString()] = ag.insTable;
                    Console.WriteLine("DoPropertyChg:Owner Agent={0}; Agent name={1}", Owner.className, ag.className);
                }
                else
                {
                    if(name.ToString() == "AGENT_OWNER")
                    {
                        // AGENT_OWNER arrives as a Lua number, a double, and also updates the C#
                        // ownerID by truncating to int; 3.0 becomes 3.
                        double dOwnerID = (double)pValue;
                        Owner.ownerID = (int)dOwnerID;
                    }

                    Console.WriteLine("DoPropertyChg:Owner Agent={0}; agentId={3}; name={1}; value={2}", Owner.className, name.ToString(), pValue, Owner.id);
                    Owner.insTable[name.ToString()] = pValue;
                }

                // The notify function runs after the new value is stored, with the instance table
                // as its only argument, so it reads the updated value.
                if (null != notifyFunc && notifyFunc != "")
                {
                    NLua.LuaFunction func = (NLua.LuaFunction)Owner.insTable[notifyFunc];
                    if (null != func)
                    {
                        try
                        {
                            func.Call(new object[] { Owner.insTable });
                        }
                        catch (Exception e)
                        {
                            Log4Net.ActionLogger.Error("AgentLuaAction Agent:{0} prop:{1} notifyFunc:{2} Invoke ex: {3}",
                                Owner.className, name, notifyFunc, e.ToString());
                        }
                    }
                }
            }
        }
    }
 
}
