/*
 * Carries the data for a model import event: file path, counters, progress, extra data, the item
 * model and the import type.
 */
using PriviZo.DataProvider.BaseData;
using System;

using ND3DPPTCommon;
using UnityEngine;

namespace PriviZo.Model
{
    /// <summary>
    /// 模型事件参数
    /// </summary>
    public class ModelEventArgs: EventArgs
    {
        /// <summary>
        /// file path. (include filename)
        /// </summary>
        public string FilePath { get; set; }
        public int nTotalNum { get; set; }
        public int nSaveNum { get; set; }
        /// <summary>
        /// A float with no range enforced here.
        /// </summary>
        public float Progress { get; set; }
        public string extData { get; set; }
        public ItemModel Item { get; set; }
        public ImportTypeEnum ImportType { get; set; }
    }
}
