/*
 * Serializes a Lua script binder as a comp element of type lua whose src attribute holds the
 * binder's luaScript value.
 */
using ActionSystemShell;
using System.Xml;

namespace SceneMgr
{
    class XmlLuaScriptWriter : XmlComponentDataWriter
    {
        public XmlLuaScriptWriter(AgentScriptBinder luaScript, XmlDocument doc)
            : base(luaScript,doc)
        {
            base.element.SetAttribute("type", "lua");
            base.element.SetAttribute("src", luaScript.luaScript);
        }
    }
}
