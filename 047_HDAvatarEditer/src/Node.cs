/*
 * Holds one entry of a category tree: name, code, path and child entries.
 */
using System.Collections.Generic;

namespace HDAvatarEditer
{
    #region 目录
    public class Node
    {
        public string NodeName;
        public string NodeCateCode;
        public string NodeCatePath;
        public List<Node> ChildNode;
    }
    #endregion
}
