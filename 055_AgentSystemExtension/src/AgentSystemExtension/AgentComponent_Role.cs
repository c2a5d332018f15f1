/*
 * Exposes a character's avatar slot and prop operations to Lua through the agent system,
 * forwarding each call to the Character component found on the owning agent object. The component
 * is resolved lazily: every public method first runs Init while the flag is unset, so a missing
 * Character is looked up again on each call rather than only once. A call that still finds no
 * Character logs and returns without effect.
 */
using AgentAttributeInCSharp;
using AgentSystem;
using System;
using UnityEngine;
using HDAvatarEditer;

namespace AgentSystemExtension
{
    class AgentComponent_Role : AgentComponentBase
    {
        /// <summary>
        /// Set only when Init found a Character; it stays false otherwise, so Init runs again on
        /// the next call.
        /// </summary>
        private bool bInitOk = false;
        private CharacterBase character;

        public void Init()
        {
            // Owner or agentObj may be null; the null-conditional chain then leaves character
            // null, and the check below logs instead of throwing.
            character = this.Owner?.agentObj?.GetComponent<Character>();

            if (character == null)
            {
                Debug.Log("Character not find");
                return;
            }

            bInitOk = true;
        }


        [Obsolete(message:"AddPlugin 已弃用 当前【HDAvatarPlugin 1.0.3.2-beta】版本可以使用，下个版本停止维护")]
        [AgentAttriInFunction(LuaAccess = LUAACCESSTYPE.SERVERANDCLIENT, FuncNetPro = FUNCNETPRO.NULL)]
        public void AddPlugin(string guid)
        {
            if (!bInitOk)
            {
                Init();
            }
            if (character == null)
            {
                Debug.Log("Character not find");
                return;
            }

            // The guid is wrapped as an assetbundle resource id with an empty second field; the
            // completion callback only logs, so the caller is not told when the slot change
            // finishes.
            character.ChangeSlot(new ResId(guid, "", RESTYPE.assetbundle.ToString()), ()
                =>
            {
                Debug.Log("ChangeSlot success");
            });
        }


        [Obsolete(message: "RemovePlugin 未开放")]
        [AgentAttriInFunction(LuaAccess = LUAACCESSTYPE.SERVERANDCLIENT, FuncNetPro = FUNCNETPRO.NULL)]
        public void RemovePlugin()
        {
            if (!bInitOk)
            {
                Init();
            }
            if (character == null)
            {
                Debug.Log("Character not find");
                return;
            }

            Debug.LogError("Remove Plugin Not Supported yet");
        }

        [Obsolete(message: "AddProp 已弃用 当前【HDAvatarPlugin 1.0.3.3】版本可以使用，下个版本停止维护")]
        [AgentAttriInFunction(LuaAccess = LUAACCESSTYPE.SERVERANDCLIENT, FuncNetPro = FUNCNETPRO.NULL)]
        public void AddProp(GameObject propobj, string boneName, Vector3 position, Vector3 rotation, Vector3 scale)
        {
            if (!bInitOk)
            {
                Init();
            }
            if (character == null)
            {
                Debug.Log("Character not find");
                return;
            }
            character.AddProp(propobj, boneName, position, rotation, scale);
        }

        [Obsolete(message: "RemoveProp 已弃用 当前【HDAvatarPlugin 1.0.3.3】版本可以使用，下个版本停止维护")]
        [AgentAttriInFunction(LuaAccess = LUAACCESSTYPE.SERVERANDCLIENT, FuncNetPro = FUNCNETPRO.NULL)]
        public void RemoveProp(string propName)
        {
            if (!bInitOk)
            {
                Init();
            }
            if (character == null)
            {
                Debug.Log("Character not find");
                return;
            }
            character.RemoveProp(propName);
        }
    }
}
