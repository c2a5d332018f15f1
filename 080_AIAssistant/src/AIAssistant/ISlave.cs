/*
 * Contract with one method, ResetForLSlaveLoop, that each implementer supplies.
 */
namespace AIAssistant
{
    public interface ISlave
    {
        void ResetForLSlaveLoop();
    }
}
