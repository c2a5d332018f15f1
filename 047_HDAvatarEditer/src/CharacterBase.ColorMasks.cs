using System.Collections.Generic;
using LitJson;
using UnityEngine;

namespace HDAvatarEditer
{
    /// <summary>
    /// The colour masks a role downloads for its parts: the link its loads run under, the mask
    /// taken into the part's colour ranges, and the loaded ids kept with the part.
    /// </summary>
    public partial class CharacterBase
    {
        private ResLink _reslink;
        protected ResLink reslink
        {
            get
            {
                if (_reslink == null)
                    _reslink = new ResLink(this);
                return _reslink;
            }
        }

        /// <summary>
        /// Loads the downloaded colour mask (its texture and area map) into CacheData and into the
        /// part's colour range whose mask it is.
        /// </summary>
        protected void ProcLoadTexMaskResult(string PartName, DownLoadResultData result)
        {
            var id = new ResId(result.Netguid, result.ResName, RESTYPE.assetbundle.ToString());
            ResourceFactory.LoadAsset(id, (resid, style, lod, objs) =>
            {
                if (objs == null)
                    return;
                var mask = new TexMaskLoadResult { Resid = id, lodlevel = lod };
                foreach (var obj in objs)
                {
                    var tex = obj as Texture2D;
                    var text = obj as TextAsset;
                    if (tex != null)
                        mask.texinst = tex;
                    else if (text != null && !string.IsNullOrEmpty(text.text))
                        mask.MaskAreaInfo = JsonMapper.ToObject<AreaMaskInfo>(text.text);
                }
                CacheData.TexMaskReses.UpdateData(mask);
                var part = Data.BodyPartDatas.GetData(PartName);
                if (!part.HasValue || part.Value.colorInfos == null)
                    return;
                foreach (var range in part.Value.colorInfos)
                {
                    if (range == null || !range.MaskTexResid.Equal(id))
                        continue;
                    range.colorMask = mask.texinst;
                    range.maskInfo = mask.MaskAreaInfo;
                }
            }, HDAvartarModule.HDModuleHandle.IsLoadResChe, CharacterStyle, CharacterLodLevel);
        }

        /// <summary>
        /// A part's download reported: on success its ids are kept in the part's related
        /// resources (saved with the role), on error the error is logged.
        /// </summary>
        protected void LoadPerBodyPartFinished(string PartName, string PartType, bool isError, List<ResId> resids, DownLoadResultData result)
        {
            if (isError)
            {
                Debug.LogWarningFormat("load {0} ({1}) failed: {2}", PartName, PartType, result.error);
                return;
            }
            var part = Data.BodyPartDatas.GetData(PartName);
            if (!part.HasValue)
                return;
            var value = part.Value;
            if (value.RelativeResIdList == null)
                value.RelativeResIdList = new List<ResId>();
            foreach (var id in resids)
                if (!value.RelativeResIdList.Exists(r => r.Equal(id)))
                    value.RelativeResIdList.Add(id);
            Data.BodyPartDatas.UpdateData(value);
        }
    }
}
