/*
 * Provides entry and exit hooks that log fixed start and completion messages.
 */
namespace AgentSystem
{
    public class LoggingAttribute
    {
        public virtual void OnEntry()
        {
            AgentSystem.PrintLog("开始执行");
        }

        public virtual void OnExit()
        {
            AgentSystem.PrintLog("成功完成");
        }
    }
 
	
}
