/*
 * Collects the results of one search across six resource categories, each held in its own
 * SearchResultEntity that the constructor creates, so the category properties are never null after
 * construction. Callers fill each category through the Add and Calculate methods and reset
 * everything with ClearAll. Coursewares and media build up their Total across separate Calculate
 * calls. The other four categories take Total directly from each Add call. SubCategory is
 * overwritten on every Add call, so after several calls it holds the last value passed.
 */
using System.Collections.Generic;
using EltaTix.ResourcesCenterData.DataModel;

namespace EltaTix.ResourcesCenterData
{
    public class SearchAllResult
    {
        /// <summary>
        /// The search words this result belongs to; ClearAll resets them together with every
        /// category.
        /// </summary>
        public string Words { get; set; }
        public SearchResultEntity Coursewares { get; private set; }
        public SearchResultEntity SubjectsTools { get; private set; }
        public SearchResultEntity Medias { get; private set; }
        public SearchResultEntity ThreeModels{ get; private set; }
        public SearchResultEntity BaseExercises { get; private set; }
        public SearchResultEntity ColorfulExercises { get; private set; }
        public SearchAllResult()
        {
            Coursewares = new SearchResultEntity();
            SubjectsTools = new SearchResultEntity();
            Medias = new SearchResultEntity();
            ThreeModels = new SearchResultEntity();
            BaseExercises = new SearchResultEntity();
            ColorfulExercises = new SearchResultEntity();
        }

        /// <summary>
        /// Clears each category in place through its own ClearAll, keeping the same entity
        /// instances rather than creating new ones.
        /// </summary>
        public void ClearAll()
        {
            Words = string.Empty;
            Coursewares?.ClearAll();
            SubjectsTools?.ClearAll();
            Medias?.ClearAll();
            ThreeModels?.ClearAll();
            BaseExercises?.ClearAll();
            ColorfulExercises?.ClearAll();
        }

        public void AddCoursewaresData(string subCategory, List<ResourceEntity> data)
        {
            Coursewares.SubCategory = subCategory;
            Coursewares.AddDatas(data);
        }

        /// <summary>
        /// Adds to the running total instead of setting it. For example, calls with 3 and then 5
        /// raise Total by 8 in all.
        /// </summary>
        public void CalculateCoursewaresTotal(int count)
        {
            Coursewares.Total+=count;
        }

        /// <summary>
        /// Unlike the courseware and media paths, this sets Total outright, so the last call's
        /// total wins while each call's data is still handed to AddDatas.
        /// </summary>
        public void AddSubjectToolData(int total,string subCategory, List<ResourceEntity> data)
        {
            SubjectsTools.Total = total;
            SubjectsTools.SubCategory = subCategory;
            SubjectsTools.AddDatas(data);
        }

        public void AddMediaData( string subCategory, List<ResourceEntity> data)
        {
            Medias.SubCategory = subCategory;
            Medias.AddDatas(data);
        }

        public void CalculateMediaTotal(int count)
        {
            Medias.Total += count;
        }

        public void AddThreeModelData(int total, string subCategory, List<ResourceEntity> data)
        {
            ThreeModels.SubCategory = subCategory;
            ThreeModels.Total = total;
            ThreeModels.AddDatas(data);
        }

        public void AddBaseExercises(int total, string subCategory, List<ResourceEntity> data)
        {
            BaseExercises.SubCategory = subCategory;
            BaseExercises.Total = total;
            BaseExercises.AddDatas(data);
        }

        public void AddColorfulExerciess(int total, string subCategory, List<ResourceEntity> data)
        {
            ColorfulExercises.SubCategory = subCategory;
            ColorfulExercises.Total = total;
            ColorfulExercises.AddDatas(data);
        }
    }
}
