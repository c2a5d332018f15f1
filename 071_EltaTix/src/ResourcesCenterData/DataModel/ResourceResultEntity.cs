/*
 * Describes one page of resource results with its category, totals, page size and items; TotalPage
 * derives the page count.
 */
#region using

using System.Collections.Generic;
using UnityEngine;

#endregion

namespace EltaTix.ResourcesCenterData.DataModel
{
    public class ResourceResultEntity
    {
        public ResourceCategory MainCategory { get; set; } //主分类

        public string SubCategory { get; set; } //主分类下二级ID

        public int Total { get; set; } //总数

        public int OnePageNumber { get; set; } //一页多少条数据

        public int Count { get; set; } //当前已有的数据总数

        public string OfflinePath { get; set; } //离线路径

        public int TotalPage()
        {
            Debug.LogFormat("Total:{0},OnePageNumber:{1}", Total, OnePageNumber);
            // Ceiling division: Total 25 and OnePageNumber 10 give 25 % 10 = 5, so 2 + 1 = 3
            // pages; OnePageNumber must be nonzero.
            return Total % OnePageNumber == 0 ? Total / OnePageNumber : Total / OnePageNumber + 1;
        }

        public List<ResourceEntity> Items { get; set; }

        public string TagId { get; set; }

        public int PageNumber { get; set; }
        
        public int StatusCode { get; set; }
        
        public string Word { get; set; }
    }
}
