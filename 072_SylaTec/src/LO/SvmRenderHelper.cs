/*
 * Turns table, chart and formula render requests into image files or SVG text and writes them back
 * onto the items that asked for them. On Windows, each request goes through RenderSdkApi's async
 * exports, stored in _requestDic under a fresh Guid so the native completion callback can find its
 * parameters. PNG requests on other platforms go through SvmNetwork instead. Callbacks drop
 * results while Running is false, parse the JSON Result, require the output file to exist, then
 * update the item by its concrete type and invoke the request's callback. Unsupported item types
 * are logged and get no callback.
 */
using System;
using System.IO;
using PriviZo.PPTParse;
using Svg;
using UnityEngine;
using LOParser;
using System.Collections.Generic;
using PriviZo.FlyingText3D.ItemText;
using DG.Tweening;
using PriviZo.DataProvider.BaseData;
using PriviZo.Form;
using PriviZo.ShapeComponent;
using PriviZo.ThreeDChart;
using _3DPPT_IMAGE;

namespace SylaTec.LO
{
    /// <summary>
    /// LO渲染帮助类
    /// </summary>
    public static class SvmRenderHelper
    {
        /// <summary>
        /// Pending native requests by Guid. An entry is removed only when its callback runs while
        /// Running is true, so results that arrive while it is false leave their entry in place.
        /// </summary>
        static Dictionary<string, SvmRenderParamBase> _requestDic = new Dictionary<string, SvmRenderParamBase>();
        /// <summary>
        /// Every completion callback reads this gate and ignores its result while it is false.
        /// </summary>
        static bool _running;

        public static bool Running
        {
            get { return _running; }
            set { _running = value; }
        }

        public class SvmRenderPngParam : SvmRenderParamBase
        {
            /// <summary>
            /// 1:使用svm内部渲染指定的宽高 2:使用config配置的缩放比例进行缩放
            /// </summary>
            public float zoom_rate = 1;
        }

        public class SvmRenderSvgParam : SvmRenderParamBase
        {
        }

        public abstract class SvmRenderParamBase
        {
            /// <summary>
            /// Tells the native renderer what kind of object the source describes, via
            /// src_obj_type.
            /// </summary>
            public enum SrcObjectType
            {
                Table,
                Chart,
                Formula,
            }

            public string fileId;
            public string binaryData; //文件地址或binary流
            public string pageId;
            public string xmlId;
            public BaseInstance item;
            /// <summary>
            /// Target file for the ItemImageComp SVG branch and for the HTTP request.
            /// </summary>
            public string savePath;
            public float width;
            public float height;
            public SrcObjectType srcObjectType;
            public LOSlideItemData slideitem;
            public Action<BaseInstance> callback;

            /// <summary>
            /// Maps the enum to a lowercase type string for the native call. A value outside the
            /// three members gives null, which RenderSdkApi sends as a bare terminator.
            /// </summary>
            public string src_obj_type
            {
                get
                {
                    string type = null;
                    switch (this.srcObjectType)
                    {
                        case SrcObjectType.Table:
                            type = "table";
                            break;
                        case SrcObjectType.Chart:
                            type = "chart";
                            break;
                        case SrcObjectType.Formula:
                            type = "formula";
                            break;
                    }

                    return type;
                }
            }
        }

        /// <summary>
        /// JsonUtility fills these fields from the callback text by matching names. result false
        /// marks a failed render, outpath names the written file, and the SVG branch reads
        /// filesource as SVG markup.
        /// </summary>
        public struct Result
        {
            public string type;
            public string filesource;
            public string outpath;
            public string guid;
            public bool result;
        }

        /// <summary>
        /// Only PNG has a non-Windows route; SVG always goes to the native SDK.
        /// </summary>
        public static void AsyncRequest_PNG(SvmRenderPngParam param)
        {
            if (PlatformUtility.IsWindows)
            {
                AsyncRequestWindows_PNG(param);
            }
            else
            {
                AsyncRequestHttp_PNG(param);
            }
        }

        public static void AsyncRequest_SVG(SvmRenderSvgParam param)
        {
            AsyncRequestWindows_SVG(param);
        }

        static void AsyncRequestWindows_PNG(SvmRenderPngParam param)
        {
            var uuid = Guid.NewGuid().ToString();
            // The request is stored before the native call, so an early callback still finds it.
            _requestDic[uuid] = param;
            // Width and height are scaled by UnitConverter.ImageDpiRatio, but unlike in the SVG
            // path they are not truncated or clamped.
            string res = RenderSdkApi.ASyncCreateRenderTaskBySource_PNG(uuid, param.binaryData, (result) =>
            {
                // The stored delegate is released first, so it is dropped even when the result is
                // then ignored.
                RenderSdkApi.RemoveCallback(uuid);
                if (!_running)
                    return;
                if (!string.IsNullOrEmpty(result))
                {
                    // JsonUtility leaves fields missing from the text at their defaults, so a
                    // missing result field reads as false.
                    var resultObj = JsonUtility.FromJson<Result>(result);
                    SvmRenderParamBase paramT;
                    if (_requestDic.TryGetValue(uuid, out paramT))
                    {
                        _requestDic.Remove(uuid);
                        if (resultObj.result)
                        {
                            //成功
                            if (paramT is SvmRenderPngParam)
                            {
                                // A success flag without an existing output file ends silently,
                                // with no log and no callback.
                                if (!string.IsNullOrEmpty(resultObj.outpath) && File.Exists(resultObj.outpath))
                                {
                                    var item = paramT.item;

                                    // Only image items accept a PNG, and they receive the file
                                    // path rather than the bytes.
                                    if (item is ItemImageComp)
                                    {
                                        var itemImageComp = item as ItemImageComp;
                                        itemImageComp.Data.AbsolutePath = resultObj.outpath;
                                    }
                                    else
                                    {
                                        LogHelper.LogError($"ItemType:{item.GetType()} is not supported");
                                        return;
                                    }

                                    paramT.callback?.Invoke(item);
                                }
                            }
                        }
                        else
                        {
                            LogHelper.LogError(
                                $"## Uni Error ## Cls:SvmRenderHelper Func:AsyncRequestWindows_PNG PageIndex:{paramT.pageId} Outpath:{resultObj.outpath} Info:Get svm(png) source fail");
                        }
                    }
                }
            }, param.width * UnitConverter.ImageDpiRatio, param.height * UnitConverter.ImageDpiRatio, param.zoom_rate,
                param.src_obj_type);
        }

        static void AsyncRequestWindows_SVG(SvmRenderSvgParam param)
        {
            var uuid = Guid.NewGuid().ToString();
            // Truncated toward zero, then clamped to at least 1. For example, a scaled width of
            // 0.7 becomes 0 and then 1, and 120.9 becomes 120.
            int imgWidth = (int) (param.width * UnitConverter.ImageDpiRatio);
            imgWidth = imgWidth > 0 ? imgWidth : 1;
            int imgHeight = (int) (param.height * UnitConverter.ImageDpiRatio);
            imgHeight = imgHeight > 0 ? imgHeight : 1;
            // Stored before the native call, as in the PNG path.
            _requestDic[uuid] = param;

            string res = RenderSdkApi.ASyncCreateRenderTaskBySource_SVG(uuid, param.binaryData, (result) =>
            {
                RenderSdkApi.RemoveCallback(uuid);
                if (!_running)
                    return;
                if (!string.IsNullOrEmpty(result))
                {
                    var resultObj = JsonUtility.FromJson<Result>(result);
                    SvmRenderParamBase paramT;
                    if (_requestDic.TryGetValue(uuid, out paramT))
                    {
                        _requestDic.Remove(uuid);
                        if (resultObj.result)
                        {
                            //成功
                            if (paramT is SvmRenderSvgParam)
                            {
                                // The output file must exist even for ItemShape2D and
                                // ItemImageComp, though those two read filesource rather than the
                                // file.
                                if (!string.IsNullOrEmpty(resultObj.outpath) && File.Exists(resultObj.outpath))
                                {
                                    var item = paramT.item;
                                    // Chart, formula and form items get the output file's SVG text
                                    // and have IsRealItem set to false; the shape item instead
                                    // takes the filesource text as its SvgDoc.
                                    if (item is ItemChart)
                                    {
                                        var itemChart = item as ItemChart;
                                        itemChart.ItemDataChart.IsRealItem = false;
                                        itemChart.ItemDataChart.svgContent = File.ReadAllText(resultObj.outpath);
                                    }
                                    else if (item is ItemMathComp)
                                    {
                                        var mathComp = item as ItemMathComp;
                                        var itemDataMath = mathComp.itemDataMath as ItemDataMath;
                                        itemDataMath.IsRealItem = false;
                                        itemDataMath.svgContent = File.ReadAllText(resultObj.outpath);
                                    }
                                    else if (item is ItemFormComp)
                                    {
                                        var itemChart = item as ItemFormComp;
                                        itemChart.itemDataForm.IsRealItem = false;
                                        itemChart.itemDataForm.svgContent = File.ReadAllText(resultObj.outpath);
                                    }
                                    else if (item is ItemShape2D)
                                    {
                                        var shape2D = item as ItemShape2D;
                                        shape2D.ItemDataShape2D.SvgDoc = resultObj.filesource;
                                    }
                                    else if (item is ItemImageComp)
                                    {
                                        var itemImageComp = item as ItemImageComp;
                                        try
                                        {
                                            // The filesource SVG is parsed and drawn at its own
                                            // width and height. A curDPI of 1 leaves the sizes
                                            // unchanged, and a size below 1 truncates to 0 when
                                            // cast.
                                            var svgDocument = SvgDocument.FromSvg<SvgDocument>(resultObj.filesource);
                                            const int curDPI = 1;

                                            svgDocument.Width *= curDPI;
                                            svgDocument.Height *= curDPI;
                                            svgDocument.X *= curDPI;
                                            svgDocument.Y *= curDPI;

                                            using (var bmp = svgDocument.Draw((int) svgDocument.Width,
                                                       (int) svgDocument.Height))
                                            {
                                                // Writes to savePath of the captured param, which is
                                                // the same object as paramT for this uuid.
                                                bmp.Save(param.savePath);
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            // A parse or draw failure is only logged, and the item
                                            // callback below still runs.
                                            LogHelper.LogError(
                                                $"## Uni Error ## Cls:SvmRenderHelper Func:AsyncRequestWindowsSVG PageIndex:{param.pageId} Info:{e}");
                                        }
                                    }
                                    else
                                    {
                                        LogHelper.LogError($"ItemType:{item.GetType()} is not supported");
                                        return;
                                    }

                                    // Reached for every supported item type once the output file
                                    // was found.
                                    paramT.callback?.Invoke(item);
                                }
                            }
                        }
                        else
                        {
                            LogHelper.LogError(
                                $"## Uni Error ## Cls:SvmRenderHelper Func:AsyncRequestWindowsSVG PageIndex:{paramT.pageId} Outpath:{resultObj.outpath} Info:Get svm(svg) source fail");
                        }
                    }
                }
            }, imgWidth, imgHeight, param.src_obj_type);
        }

        static void AsyncRequestHttp_PNG(SvmRenderPngParam param)
        {
            // No _requestDic entry is used because the closure captures param directly, and
            // neither zoom_rate nor the object type is sent.
            SvmNetwork.Instance.Request(param.binaryData, param.savePath, (res) =>
            {
                // The whole response is ignored while Running is false.
                if (!_running)
                    return;
                if (res.result)
                {
                    //成功
                    if (param is SvmRenderPngParam && param.item is ItemImageComp)
                    {
                        // Only image items are updated; on success any other item type ends
                        // without a log or a callback.
                        if (!string.IsNullOrEmpty(res.outpath) && File.Exists(res.outpath))
                        {
                            var item = param.item;

                            if (item is ItemImageComp)
                            {
                                var itemImageComp = item as ItemImageComp;
                                itemImageComp.Data.AbsolutePath = res.outpath;
                            }
                            else
                            {
                                LogHelper.LogError($"ItemType:{item.GetType()} is not supported");
                                return;
                            }

                            param.callback?.Invoke(item);
                        }
                    }
                }
                else
                {
                    LogHelper.LogError(
                        $"## Uni Error ## Cls:SvmRenderHelper Func:AsyncRequestHttp_PNG PageIndex:{param.pageId} Outpath:{res.outpath} Info:Get svm(png) source fail");
                }
            }, param.width * UnitConverter.ImageDpiRatio, param.height * UnitConverter.ImageDpiRatio);
        }
    }
}
