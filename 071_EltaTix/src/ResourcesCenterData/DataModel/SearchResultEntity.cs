/*
 * List of search hits with a total and a subcategory; the constructor starts Datas empty and Total
 * at zero.
 */
#region

using System.Collections.Generic;

#endregion

namespace EltaTix.ResourcesCenterData.DataModel
{
    public class SearchResultEntity
    {
        public int Total { get; set; } //总数

        public List<ResourceEntity> Datas { get; set; }

        public string SubCategory { get; set; }

        public SearchResultEntity()
        {
            this.Total = 0;
            this.Datas = new List<ResourceEntity>();
        }

        public void ClearAll()
        {
            this.Datas?.Clear();
            this.Total = 0;
        }

        public void AddDatas(List<ResourceEntity> datas)
        {
            // Replaces the current contents rather than appending, and leaves Total unchanged.
            this.Datas?.Clear();
            this.Datas?.AddRange(datas);
        }
    }
}
