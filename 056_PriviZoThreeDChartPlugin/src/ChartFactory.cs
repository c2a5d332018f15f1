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
            // Unity's overloaded equality makes a destroyed GameObject compare equal to null,
            // so it is rejected here as well.
            if (parent == null)
                throw new ArgumentNullException("parent");
            var itemDataChart = DataConvertUtility.ConvertJsonStringToInstance<ItemDataChart>(buildParam);
            ItemChart itemChart = new ItemChart(itemDataChart);
            itemChart.Create(parent, () =>
            {
                // The callback is checked only when creation finishes, so a null callback is
                // allowed and the chart is still created.
                if (callback == null)
                    return;
                callback(itemChart);
            });
        }
    }
}
