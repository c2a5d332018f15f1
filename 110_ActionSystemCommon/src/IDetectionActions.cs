using System.Collections.Generic;
using NLua;

namespace ActionSystemCommon
{
    public interface IDetectionActions
    {
        /// <summary>
        /// Returns the Lua tables of agents within radius. ignoreLayer is optional and may be null.
        /// </summary>
        List<LuaTable> GetNearbyAgents(float radius, LuaTable ignoreLayer = null);

        /// <summary>
        ///     Get the Agent and related information that the mouse shows by pressing the mouse.
        /// </summary>
        /// <returns>
        ///     The Agent and related information that the mouse shows after pressing the mouse.
        /// </returns>
        /// <param name="range">
        ///     The ray length.
        /// </param>
        /// <param name="ignoreLayer">
        ///     Ignore layer.
        /// </param>
        LuaTable GetAgentByMouseOver(float range, LuaTable ignoreLayer = null);


    }
}
