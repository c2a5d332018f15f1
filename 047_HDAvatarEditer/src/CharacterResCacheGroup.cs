/*
 * Keeps a list of nullable resource records of one kind, with at most one record per resource id
 * when filled through UpdateData, and turns them into loader entries. Lookups by id return the
 * first entry whose Resid matches through Equal. The id checks skip null entries, but caller
 * predicates still see them.
 */
using System;
using System.Collections.Generic;

namespace HDAvatarEditer
{
    public class CharacterResCacheGroup<T> : IResCacheInfo where T : struct, IResCache
    {
        /// <summary>
        /// Reading returns a new array copy. Writing replaces every entry in the given order and
        /// keeps any duplicates or nulls.
        /// </summary>
        public T?[] Datas
        {
            get
            {
                return DataList.ToArray();
            }
            set
            {
                DataList.Clear();
                DataList.AddRange(value);
            }
        }

        private List<T?> DataList = new List<T?>();

        public void UpdateData(T? Data)
        {
            // A null record is ignored rather than stored.
            if (!Data.HasValue || !Data.HasValue)
                return;
            int dataIndex = DataList.FindIndex(data => { return data.HasValue ? data.Value.Resid.Equal(Data.Value.Resid): false; });
            // An unknown id is appended to the end. A known id is replaced in place, so its
            // position in the list does not change.
            if (dataIndex == -1)
            {
                DataList.Add(Data);
                return;
            }
            DataList[dataIndex] = Data;
        }
        
        public void RemoveData(T? Data)
        {
            if (!Data.HasValue || !Data.HasValue)
                return;
            int dataIndex = DataList.FindIndex(data => { return data.HasValue ? data.Value.Resid.Equal(Data.Value.Resid) : false; });
            if (dataIndex == -1)
            {
                return;
            }
            DataList.RemoveAt(dataIndex);
        }

        public T? GetData(ResId id)
        {
            int dataIndex = DataList.FindIndex(data => { return data.HasValue && data.Value.Resid.Equal(id);  });
            if (-1 == dataIndex)
                return null;
            return DataList[dataIndex];
        }

        /// <summary>
        /// The predicate sees the raw entries, null ones included, and the first match wins.
        /// </summary>
        public T? FindData(Predicate<T?> pre)
        {
            int dataIndex = DataList.FindIndex(pre);
            if (-1 == dataIndex)
                return null;
            return DataList[dataIndex];
        }

        public bool IsExist(ResId id)
        {
            return DataList.Exists(data => { return data.HasValue && data.Value.Resid.Equal(id); });
        }

        public bool IsExist(Predicate<T?> pre)
        {
            return DataList.Exists(pre);
        }

        public void ClearData()
        {
            DataList.Clear();
        }

        public List<ResToLoaderInfo> GetCacheGroupResInfo()
        {
            List<ResToLoaderInfo> infoList = new List<ResToLoaderInfo>();
            
            // Adds one loader entry per stored record, in list order.
            foreach (var item in DataList)
            {
                infoList.Add(item.Value.GetLoaderInfo());
            }
            return infoList;
        }
    }
}
