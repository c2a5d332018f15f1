using System;
using Autofac;
using CalsaVoCommon;
using PriviZo.DataProvider.BaseData;
using PriviZo.DataProvider.DataConvert;
using PriviZo.ThreeDChart;
using UnityEngine;

namespace PriviZo.ThreeDChartPlugin
{
    [RegisterAttribute(Singleton = true, Key = "ItemChart", As = typeof(IElementFactory))]
    public class ChartFactory : IElementFactory
    {
        /// <summary>
        /// An empty buildParam throws ArgumentNullException, the same as null.
        /// </summary>
        public void Create(string buildParam, GameObject parent, Action<BaseInstance> callback)
        {
            if (string.IsNullOrEmpty(buildParam))
                throw new ArgumentNullException("buildParam");
            // Casting to UnityEngine.Object uses Unity's overloaded equality, so a destroyed
            // GameObject compares equal to null and is rejected here as well.
            if ((UnityEngine.Object)parent == (UnityEngine.Object)null)
                throw new ArgumentNullException("parent");
            var itemDataChart = DataConvertUtility.ConvertJsonStringToInstance<ItemDataChart>(buildParam);
            ItemChart itemChart = new ItemChart((BaseData)itemDataChart);
            ((BaseInstance)itemChart).Create(parent, (Action)(() =>
            {
                // The callback is copied to a local and checked only when creation finishes, so a
                // null callback is allowed and the chart is still created.
                Action<BaseInstance> action = callback;

                if (action == null)
                    return;
                action((BaseInstance)itemChart);
            }));
        }
    }
}
