/*
 * Combines a list of child loaders into one loader whose records form a single sequence: the
 * children's record lists joined end to end in list order. A global index is turned into a child
 * and a local index by walking the children and summing their record counts. HandleOnNexInAll does
 * this over all records and HandleOnNexInAllWhenSearch over keyword matches. Per-record calls are
 * then forwarded to that child. Aggregate queries concatenate or sum the children's answers, while
 * preview calls split index lists per child and merge the children's observable streams.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using CommonUtility;
using ResTransfer;
using System.Linq;

namespace ResourceManager
{
    public class AllLoader : ILoader
    {
        /// <summary>
        /// The order of this list sets how global indices are laid out and which child's answer
        /// wins in GetOneResCachePath.
        /// </summary>
        protected List<ILoader> loaders;
        public AllLoader(List<ILoader> loaders)
        {
            this.loaders = loaders;
        }

        virtual public int Flag
        {
            // A fixed value, unaffected by Init.
            get { return 999; }
        }
        public void Init(int flag)
        {
        }

        public void ClearCacheData()
        {

        }

        public List<ResRecord> GetAllResRecord()
        {
            List<ResRecord> all = new List<ResRecord>();
            foreach (var v in loaders)
            {
                all.AddRange(v.GetAllResRecord());
            }
            return all;
        }

        public string GetCategoryID()
        {
            return "all loader";
        }

        public List<ResRecord> GetMatchResRecordWhenSearch(string keyword)
        {
            List<ResRecord> all = new List<ResRecord>();
            foreach (var v in loaders)
                all.AddRange(v.GetMatchResRecordWhenSearch(keyword));
            return all;
        }

        public string GetOneObjectResID(int index, out int typeFlag)
        {
            int newIndex;
            var iloader = HandleOnNexInAll(index, out newIndex, out typeFlag);
            // typeFlag is first set to the child's position, then overwritten by the child's own
            // GetOneObjectResID, so the caller gets the child's flag.
            return iloader.GetOneObjectResID(newIndex, out typeFlag);
        }

        public string GetOneObjectResID(int index, string keyWord, out int typeFlag)
        {
            int newIndex;
            var iloader = HandleOnNexInAllWhenSearch(keyWord, index, out newIndex);
            return iloader.GetOneObjectResID(newIndex, keyWord, out typeFlag);
        }

        public string GetOneResCachePath(string resID)
        {
            var ret = new List<string>();
            loaders.ForEach(x => ret.Add(x.GetOneResCachePath(resID)));
            // Children are asked in list order and the first non-null path wins. The result is
            // null when every child answers null or there are no children.
            var count = ret.Where(x => x != null);
            return count.Count() == 0 ? null : count.First();
        }

        public List<string> GetResIDByIndex(List<int> listIndex)
        {
            List<string> result = new List<string>();
            var list = CommonUtility.CommonUtility.CreateAndInitList<List<int>>(loaders.Count);
            list = SliceListWhenOpenAll(listIndex);
            // Ids come back grouped by child in loader order, not in the order of listIndex. With
            // children of 3 and 5 records, [5, 0] is split into [[0],[1]], so the first child's id
            // comes before the second's.
            for (int i = 0; i < loaders.Count; i++)
            {
                result.AddRange(loaders[i].GetResIDByIndex(list[i]));
            }
            return result;
        }

        public int OnGetCacheResourcesCount()
        {
            int count = 0;
            loaders.ForEach(x => count += x.OnGetCacheResourcesCount());
            return count;
        }

        public IObservable<int> OnLoadAllRes()
        {
            return Observable.CreateSafe<int>((observer) =>
            {
                // Emits 0 and completes at once; the children are not asked to load anything.
                observer.OnNext(0);
                observer.OnCompleted();
                // The observer is returned as the subscription handle only if it implements
                // IDisposable; otherwise an empty disposable is returned.
                return observer as IDisposable ?? Disposable.Empty;
            });
        }

        public IObservable<ThumbnailData> OnNexAllResPreview(List<int> listShowIndex)
        {
            return Observable.CreateSafe<ThumbnailData>((subOb) =>
            {
                subOb.OnCompleted();
                return subOb as IDisposable ?? Disposable.Empty;
            });
        }

        public void OnNextOneRes(int index, LoaderResType type, IObserver<ResRecord> observer)
        {
            int newIndex;
            int typeFlag; // not use
            var iloader = HandleOnNexInAll(index, out newIndex, out typeFlag);
            iloader.OnNextOneRes(newIndex, type, observer);
        }

        public void OnNextOneRes(int index, string keyword, LoaderResType type, IObserver<ResRecord> observer)
        {
            int newIndex;
            var iloader = HandleOnNexInAllWhenSearch(keyword, index, out newIndex);
            iloader.OnNextOneRes(newIndex, keyword, type, observer);
        }

        public IObservable<object> OnNextOneResById(string resid)
        {
            return null;
        }

        public IObservable<ThumbnailData> OnNextResPreviewMatchKeyWord(string keyWord)
        {
            return Observable.CreateSafe<ThumbnailData>((observer) =>
            {
                List<IObservable<ThumbnailData>> v = new List<IObservable<ThumbnailData>>();
                foreach (var l in loaders)
                {
                    v.Add(l.OnNextResPreviewMatchKeyWord(keyWord));
                }
                // With no children nothing is subscribed, so the observer receives nothing.
                if (!CommonUtility.CommonUtility.IsNullOrEmpty(v))
                {
                    // Merge completes only after every child's stream has completed.
                    Observable.Merge(v).Subscribe((b) => observer.OnNext(b), () => observer.OnCompleted());
                }
                return observer as IDisposable ?? Disposable.Empty;
            });
        }

        public void OnNextResTexture(List<int> listShowIndex, IObserver<ThumbnailData> observer)
        {
            List<IObservable<ThumbnailData>> v = new List<IObservable<ThumbnailData>>();
            foreach (var loader in loaders)
            {
                // Each child gets only the indices that fall in its range, converted to its local
                // indices.
                var temp = SliceListByLoader(loader, listShowIndex);
                v.Add(loader.OnNexAllResPreview(temp));
            }
            if (!CommonUtility.CommonUtility.IsNullOrEmpty(v))
            {
                Observable.Merge(v).Subscribe(b => observer.OnNext(b), ex => observer.OnError(ex), () => observer.OnCompleted());
            }
        }

        private List<int> SliceListByLoader(ILoader loader, List<int> ShowIndex)
        {
            List<List<int>> list = SliceListWhenOpenAll(ShowIndex);
            int index = loaders.IndexOf(loader);
            // A loader that is not in the list falls back to the unsplit global indices.
            if (index >= 0 && index < loaders.Count)
                return list[index];
            else
            {
                UnityEngine.Debug.LogFormat("the index is unknow!{0}", index);
                return ShowIndex;
            }
        }

        protected ILoader HandleOnNexInAllWhenSearch(string keyword, int index, out int ret)
        {
            ret = 0;
            int count = 0;
            List<List<ResRecord>> list = CommonUtility.CommonUtility.CreateAndInitList<List<ResRecord>>(loaders.Count);
            for (int i = 0; i < loaders.Count; i++)
            {
                list[i] = loaders[i].GetMatchResRecordWhenSearch(keyword);

                // A null match list counts as zero records, so that child is passed over.
                int tempLen = list[i] != null ? list[i].Count : 0;
                count += tempLen;
                // Example: with children of 3 and 5 records and index 4, count is 3 after the
                // first child (5 <= 3 fails) and 8 after the second. So ret = 4 - (8 - 5) = 1 in
                // the second child.
                if (index + 1 <= count)
                {
                    ret = index - (count - tempLen);
                    return loaders[i];
                }
            }
            // Reached when index is not less than the total number of matches.
            return null;
        }

        protected ILoader HandleOnNexInAll(int index, out int ret, out int typeFlag)
        {
            ret = 0;
            typeFlag = 0;
            int count = 0;
            List<List<ResRecord>> list = CommonUtility.CommonUtility.CreateAndInitList<List<ResRecord>>(loaders.Count);
            for (int i = 0; i < loaders.Count; i++)
            {
                list[i] = loaders[i].GetAllResRecord();

                int tempLen = list[i] != null ? list[i].Count : 0;
                count += tempLen;
                if (index + 1 <= count)
                {
                    ret = index - (count - tempLen);
                    // Here typeFlag is the child's position in loaders, which SliceListWhenOpenAll
                    // uses as a slot index.
                    typeFlag = i;
                    return loaders[i];
                }
            }
            return null;
        }

        private List<List<int>> SliceListWhenOpenAll(List<int> Showindex)
        {
            List<List<int>> ret = CommonUtility.CommonUtility.CreateAndInitList<List<int>>(loaders.Count);

            foreach (var v in Showindex)
            {
                int typeFlag;
                int newIndex;
                HandleOnNexInAll(v, out newIndex, out typeFlag);
                // An index at or past the total leaves both outputs at their default 0, so it
                // lands in the first slot as local index 0.
                ret[typeFlag].Add(newIndex);
            }
            return ret;
        }
    }

}
