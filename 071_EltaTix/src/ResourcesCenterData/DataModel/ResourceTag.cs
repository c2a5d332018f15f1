/*
 * Node in a tag tree: SubTag holds the children, ParentId names the parent, and Selected starts
 * false.
 */
#region using

using System.Collections.Generic;

#endregion

namespace EltaTix.ResourcesCenterData.DataModel
{
    public class ResourceTag
    {
        public string Title { get; set; }

        public string Identifier { get; set; }

        public string NdCode { get; set; }

        public string Url { get; set; }

        public string ParentId { get; set; }

        public bool Selected = false;

        public List<ResourceTag> SubTag { get; set; }
    }
}
