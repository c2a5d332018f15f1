/*
 * Data for a dynamic number item: the number settings plus when playback starts and what happens
 * when it ends. The defaults are ClickPlay and StopEnd, and Clone copies the nested number
 * settings instead of sharing them.
 */
using System;
using PriviZo.DataProvider;
using PriviZo.DataProvider.BaseData;
using PriviZo.DataProvider.DataConvert;

namespace PriviZo.DynamicNumber
{
    public class ItemDynamicNumberData:BaseData
    {
        public DynamicNumberData numberData;
        public DynamicNumberPlayType startPlayType;
        public DynamicNumberPlayOver endPlayDo;

        public ItemDynamicNumberData()
        {
            numberData = new DynamicNumberData();
            endPlayDo = DynamicNumberPlayOver.StopEnd;
            startPlayType = DynamicNumberPlayType.ClickPlay;
        }

        /// <summary>
        /// When base.Clone does not yield this type, a new object is built and the base fields are
        /// copied by hand. ExtraPropDic values are copied through ConvertToInstance, and entries
        /// with null values are dropped. numberData is cloned on both paths, so the copies do not
        /// share it.
        /// </summary>
        public override object Clone()
        {
            ItemDynamicNumberData data = base.Clone() as ItemDynamicNumberData;
            if (data == null)
            {
                data = new ItemDynamicNumberData();
                data.AbsolutePath = AbsolutePath;
                data.Width = Width;
                data.Height = Height;
                data.Id = Id;
                data.LocalPosition = LocalPosition;
                data.LocalRotation = LocalRotation;
                data.LocalScale = LocalScale;
                data.OriginRotation = OriginRotation;
                data.ResFile = ResFile;

                if (ExtraPropDic != null)
                {
                    data.ExtraPropDic = new System.Collections.Generic.Dictionary<string, object>();
                    foreach (System.Collections.Generic.KeyValuePair<string, System.Object> item in ExtraPropDic)
                    {
                        if (item.Value != null)
                        {
                            data.ExtraPropDic[item.Key] = DataConvertUtility.ConvertToInstance(item.Value);
                        }
                    }
                }
            }
            data.numberData = numberData == null ? null : numberData.Clone() as DynamicNumberData;
            data.startPlayType = startPlayType;
            data.endPlayDo = endPlayDo;

            return data;
        }
    }
}
