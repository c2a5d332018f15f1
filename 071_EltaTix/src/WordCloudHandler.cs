/*
 * Handles pointer input for word-cloud items. Every hit routed here counts as selected with a zero
 * world point, and each rotation step refreshes the item's transform.
 */
using BasicOperation;
using GalroRo;
using PriviZo.DataProvider.BaseData;
using PriviZo.WordCloud;
using UnityEngine;

namespace EltaTix {
    /// <summary>
    /// 词云组件处理器
    /// </summary>
    internal sealed class WordCloudHandler : PPTMouseEventHandler {
        #region Unity Method

        public override bool IsGameObjectSelected(Vector3 screenPoint, Camera selectCam, out Vector3 selectionWorldPoint, bool bPreciseInterSect = false) {
            selectionWorldPoint = Vector3.zero;
            return true;
        }

        public override void OnRotatingObject(BaseInstance item) {
            base.OnRotatingObject(item);
            // Items that are not word clouds get only the base rotation handling.
            ItemWordCloud itemWordCloud = item as ItemWordCloud;
            if (itemWordCloud != null) {
                itemWordCloud.RefreshTransfrom();
            }
        }

        #endregion
    }
}
