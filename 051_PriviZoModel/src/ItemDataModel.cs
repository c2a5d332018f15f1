/*
 * Holds the data for one imported item on top of BaseData: its animation info, import state, model
 * category, save counters, thumbnail path and size, the original scale and rotation, and flags for
 * interface locking.
 */
using PriviZo.DataProvider.BaseData;
using ND3DPPTCommon;
using System.Security.Cryptography;
using UnityEngine;

namespace PriviZo.Model
{
    public class ItemDataModel : BaseData
    {

        /// <summary>
        /// Animation description of the model, of the type AnimationPlayer.Init reads.
        /// </summary>
        public ThreeDModelAnimInfo model3DAnimInfo;
        public enum ModelProgres
        {
            NO,
            YES
        }
        public ModelProgres modelProgres = ModelProgres.NO;  //whether the model is importing (progress)

        public enum ModelType
        {
            none,
            eduLibModel,
            VRLifeModel,
            boutique
        }

        public ModelType modelType;    // 模型类型：教育库，其他

        /// <summary>
        /// Counters default to 1 total and 0 saved.
        /// </summary>
        public int nTotalNum = 1;
        public int nSaveNum = 0;
        public string thumbPath = string.Empty;
        public string extData;                    //动作控制[之前一次是在xml里面，现在改到json中，一般为""]

        /// <summary>
        /// Defaults are unit scale and no rotation until set from the loaded object.
        /// </summary>
        public Vector3 originLocalScale = Vector3.one;   //物体的原始缩放的尺寸信息
        public Quaternion originQua = Quaternion.identity;  //物体的原始旋转信息

        public int thumbWidth = 0;      //缩略图的宽(px)
        public int thumbHeight = 0;     //缩略图的高(px)

        public int oldIndex = 0;      //用于界面锁定的一个记录器
        public bool isChangeAngle = false;    //用于界面锁定的一个记录器
    }

}
