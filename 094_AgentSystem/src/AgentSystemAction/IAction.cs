/*
 * Contract for an action that plays and round-trips its parameters through a JSON string.
 */
namespace AgentSystemAction
{
    public interface IAction
    {
        ActionOperation Play();
        string ParamToJsonData();
        bool ParamFromJsonData(string objData);
    }
}
