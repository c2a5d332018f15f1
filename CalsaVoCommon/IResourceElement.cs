// The project's own contract of a slide element's resource lister, registered in the container under its element tag.
using System.Collections.Generic;
using PriviZo.DataProvider.BaseData;

namespace CalsaVoCommon
{
    public interface IResourceElement
    {
        /// <summary>
        /// The resource ids the element's data needs.
        /// </summary>
        List<string> GetElementRes(BaseData itemData);
    }
}
