using System.Collections.Generic;

namespace GPUTools.Common.Scripts.PL.Tools
{
    /// <summary>
    /// Items split into groups that can be processed in parallel (no two items of a group share
    /// a body).
    /// </summary>
    public class GroupedData<T>
    {
        public List<List<T>> Groups = new List<List<T>>();

        public void AddGroup(List<T> group)
        {
            Groups.Add(group);
        }
    }
}
