/*
 * Runs a resource replacement by asking the assigned factory for an executer matching the target
 * kind and executing it; when no factory is set or no executer comes back, nothing happens.
 */
using PriviZo.DataProvider.BaseData;
using PriviZo.MediaComponent;
using GalroRo;
using SylaTec;
using PriviZo.ActionComponent;
using UnityEngine;

namespace EltaTix.ResReplacer
{
    /// <summary>
    /// Item替换者
    /// </summary>
    public class ItemResReplacer
    {
        public IResReplacerFactory ResReplacerFactory;

        //执行操作
        public void Execute(ResReplacerTarget target)
        {
            if (this.ResReplacerFactory != null)
            {
                IReplaceResExecuter executer = this.ResReplacerFactory.GetExecuter(target);
                if (executer != null)
                {
                    executer.Execute();
                }
            }
        }
    }
}
