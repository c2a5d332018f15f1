/*
 * Turns parsed slide items into scene instances and hands each result to a callback.
 * ParseSlideItem picks a builder by the runtime type of the item. Items that carry a serialized
 * string (NdE3dStr) are deserialized directly and recorded in ActionDataIdDic. All other items are
 * built from their rectangle, text, fill and effect data, and shapes, tables, charts, formulas,
 * backgrounds and OLE objects are drawn to PNG or SVG files under SaveDir. Some results arrive
 * later through resource caching or asynchronous render requests, and one item can yield several
 * instances, such as a shadow image followed by the shape itself. The factory keeps a depth
 * counter that each positioned item lowers, so call order sets stacking, and FilePath must be
 * assigned before parsing because it fixes SaveDir and chooses the format-specific branches.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using PriviZo.FlyingText3D;
using UnityEngine;
using PriviZo.DataProvider.DataConvert;
using PriviZo.PPTParseRender;
using PriviZo.FlyingText3D.ItemText;
using PriviZo.PPTParse;
using PriviZo.ThreeDChart;
using PriviZo.DataProvider.BaseData;
using PriviZo.ShapeComponent;
using System.Threading;
using PriviZo.Hyperlink;

using GarreLor;
using _3DPPT_IMAGE;
using PriviZo.Form;
using PriviZo.Model;
using PriviZo.WordCloud;
using PriviZo.ExtendFileData;
using PriviZo.DynamicNumber;
using PriviZo.MediaComponent;
using HeadFoot;
using AIAssistantComponent;
using FillingType = PriviZo.FlyingText3D.FillingType;
using FillingTexture = PriviZo.FlyingText3D.FillingTexture;
using GradientAperture = PriviZo.FlyingText3D.GradientAperture;
using LineInfo = PriviZo.PPTParseRender.LineInfo;


namespace SylaTec.LO
{
    /// <summary>
    /// Built with a file id and a page id. The file id selects the per-file progress,
    /// unsupported-element and image-cache managers, and both ids go into render requests and
    /// progress reports.
    /// </summary>
    public class LOItemInstanceFactory
    {
        /// <summary>
        /// Backing store for FilePath; set only through that property's setter, which also derives
        /// SaveDir.
        /// </summary>
        private string _filePath;
        /// <summary>
        /// Depth given to the next positioned item. ParseItemPos reads it and then adds
        /// _offsetZValue, so the first item sits at 0, the second at -0.02 and the third at -0.04
        /// with the default offset.
        /// </summary>
        private float _zValue = 0f;
        /// <summary>
        /// Step added to _zValue after each ParseItemPos call; the negative default makes every
        /// later item sit closer along z than the one before it.
        /// </summary>
        private float _offsetZValue = -0.02f;
        private string _fileId = string.Empty; //文件ID
        private string _pageId = string.Empty; //页面ID
        /// <summary>
        /// Static, so all factory instances share this one lock; it guards only the creation of
        /// SaveDir inside GetSavePath.
        /// </summary>
        private static readonly object AsyncLocker = new object();

        /// <summary>
        /// Maps the Data.Id of each item rebuilt from a serialized string to its instance. Only the
        /// first instance seen for an id is kept.
        /// </summary>
        Dictionary<string, BaseInstance> ActionDataIdDic = new Dictionary<string, BaseInstance>();


        /// <summary>
        /// Returns the field itself, so callers see entries added later and any change they make
        /// affects this factory.
        /// </summary>
        public Dictionary<string, BaseInstance> GetActionDataDic()
        {
            return ActionDataIdDic;
        }
		
		/// <summary>
		/// First registration wins: a later instance with the same id is ignored rather than
		/// replacing the stored one. A null id makes ContainsKey throw.
		/// </summary>
		public void AddActionDataId(string id, BaseInstance baseInstance)
        {
            if (!ActionDataIdDic.ContainsKey(id))
            {
                ActionDataIdDic[id] = baseInstance;
            }
        }

        /// <summary>
        /// Only stores the ids. PageData, FilePath and the other properties are assigned separately
        /// and must be set before parsing, because positions and save paths depend on them.
        /// </summary>
        public LOItemInstanceFactory(string fileId, string pageId)
        {
            _fileId = fileId;
            _pageId = pageId;
        }

        /// <summary>
        /// Works out how many results ParseSlideItem is expected to deliver for an item, following
        /// the same type tests and conditions branch by branch. Each branch adds one per instance
        /// that the matching builder creates, and combos add up their children.
        /// </summary>
        public int GetSlideItemParseResultCount(LOSlideItemData slideItem)
        {
            int count = 0;
            // Presentation notes add nothing here, even though CreateItemPresentationNote may call
            // back with a null instance.
            if (slideItem is LOSlidePresentationNoteData)
            {

            }
            else if (slideItem is LOSlideTextData)
            {
                // A serialized string always yields exactly one rebuilt instance, whatever other
                // data the item holds.
                if (!string.IsNullOrEmpty(slideItem.NdE3dStr))
                {
                    count++;
                }
                else
                {
                    var slide = slideItem as LOSlideTextData;
                    // Items flagged mathSkip produce nothing, which matches the early return in
                    // CreateItemText.
                    if (!slide.mathSkip)
                    {
                        // A fill or outline adds a second result for the background rectangle that
                        // CreateItemText draws through RenderByImage; the unconditional increment
                        // after it counts the text itself. A filled text box therefore counts 2
                        // and a bare one counts 1.
                        if (slide.FillInfo.type != FillType.None || slide.LineInfo.fillType != FillType.None)
                        {
                            count++;
                        }
                        count++;
                    }
                }
            }
            else if (slideItem is LOSlideImageData)
            {
                if (!string.IsNullOrEmpty(slideItem.NdE3dStr))
                {
                    count++;
                }
                else
                {
                    var slide = slideItem as LOSlideImageData;
                    // Mirrors CreateItemImage: OLE thumbnails and invalid images are skipped, so
                    // they count 0.
                    if (!slide.isOleThumb)
                    {
                        if (slide.IsValid)
                        {
                            count++;
                        }
                    }
                }
            }
            else if (slideItem is LOSlideOLEObjData)
            {
                // Uses the same test as CreateItemOleObj. Items from a .ppt file, or from core
                // version "63", that have no resource path are drawn from binary data and count
                // one.
                if ((Path.GetExtension(FilePath) == ".ppt" || LOParseManager.Instance.LOCoreVersion == "63") && string.IsNullOrEmpty((slideItem as LOSlideOLEObjData).ResPath))
                {
                    count++;
                }
                else
                {
                    var slide = slideItem as LOSlideOLEObjData;
                    // A non-.bin resource shown as an icon counts only if its file exists, and
                    // otherwise the thumbnail must exist. This matches the file checks in
                    // CreateItemOleObj.
                    if (Path.GetExtension(slide.ResPath) != ".bin" && slide.ShowIcon)
                    {
                        if (!string.IsNullOrEmpty(slide.ResPath) && File.Exists(slide.ResPath))
                        {
                            count++;
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(slide.ThumbImagePath) && File.Exists(slide.ThumbImagePath))
                        {
                            count++;
                        }
                    }
                }
            }
            else if (slideItem is LOSlideModelData)
            {
                // Models are built only from a serialized string, so an item without one counts 0.
                if (!string.IsNullOrEmpty(slideItem.NdE3dStr))
                {
                    count++;
                }
            }
            else if (slideItem is LOSlideAudioData)
            {
                string path;
                if (!string.IsNullOrEmpty(slideItem.NdE3dStr))
                {
                    // For a serialized audio item the path comes from the deserialized data. An
                    // ItemAudio is constructed here only to read AbsolutePath from it.
                    var item = new ItemAudio(DataConvertUtility.ConvertJsonStringToInstance<ItemDataAudio>(slideItem.NdE3dStr));
                    path = item.Data.AbsolutePath;
                }
                else
                {
                    var slide = slideItem as LOSlideAudioData;
                    path = slide.ResPath;
                }
                // Same test as CreateItemAudio: an existing file, or any serialized string at all,
                // leads to one callback. For example, an empty ResPath with no string counts 0.
                if (!string.IsNullOrEmpty(path) && File.Exists(path) || !string.IsNullOrEmpty(slideItem.NdE3dStr))
                {
                    count++;
                }
            }
            else if (slideItem is LOSlideVideoData)
            {
                // Video always counts one, because CreateItemVideo falls back to RenderByImage
                // when no resource file is found.
                count++;
            }
            else if (slideItem is LOSlideTableData)
            {
                count++;
            }
            else if (slideItem is LOSlideShapeData)
            {
                if (!string.IsNullOrEmpty(slideItem.NdE3dStr))
                {
                    count++;
                }
                else
                {
                    var slide = slideItem as LOSlideShapeData;
                    if (!slide.mathSkip)
                    {
                        // The drawn shape counts one, and non-empty text inside it adds a second
                        // result, because CreateItemShape then also calls CreateItemText.
                        count++;
                        if (slide.TextInfo != null && !string.IsNullOrEmpty(slide.TextInfo.textContent))
                        {
                            count++;
                        }
                    }
                }
            }
            else if (slideItem is LOSlideChartData)
            {
                count++;
            }
            else if (slideItem is LOSlideFormulaData)
            {
                if (!string.IsNullOrEmpty(slideItem.NdE3dStr))
                {
                    count++;
                }
                else
                {
                    var slide = slideItem as LOSlideFormulaData;
                    if (!slide.mathSkip)
                    {
                        count++;
                    }
                }
            }
            else if (slideItem is LOSlideWordCloudData)
            {
                // Word clouds and dynamic numbers (below) are built only from a serialized string.
                if (!string.IsNullOrEmpty(slideItem.NdE3dStr))
                {
                    count++;
                }
            }
            else if (slideItem is LOSlideActionData)
            {
                // Action items count one; ParseSlideItem answers them with an empty BaseInstance.
                count++;
            }
            else if (slideItem is LOSlideDynamicNumberData)
            {
                if (!string.IsNullOrEmpty(slideItem.NdE3dStr))
                {
                    count++;
                }
            }
            else if (slideItem is LOSlideComboData)
            {
                var slide = slideItem as LOSlideComboData;
                var list = slide.slideItemList;
                if (list != null)
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        // Recurses, so nested combos are flattened. A combo holding a text box
                        // with fill (2) and a plain image (1) counts 3.
                        count += GetSlideItemParseResultCount(list[i]);
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Read only inside log messages, where it tags errors with the page being parsed.
        /// </summary>
        public int PageIndex { get; set; }

        public LOSlidePageData PageData { get; set; }
        /// <summary>
        /// Width of the page data, or 0 when PageData is unset. ParseItemPos subtracts half of this
        /// value, so an unset page leaves positions measured from the top-left corner.
        /// </summary>
        public float PageWidth
        {
            get { return PageData == null ? 0 : PageData.Width; }
        }

        public float PageHeight
        {
            get { return PageData == null ? 0 : PageData.Height; }
        }

        /// <summary>
        /// Offset added to every slide number that hyperlinks name. For example, a link to slide 3
        /// with PrevPageIndex 10 switches to page 13.
        /// </summary>
        public int PrevPageIndex { private get; set; }

        /// <summary>
        /// The extension of this path chooses branches for .ppt and .pptx files, and its directory
        /// resolves relative hyperlink targets. It must be set before any item is parsed, because
        /// the setter also computes SaveDir.
        /// </summary>
        public string FilePath
        {
            private get { return _filePath; }
            set
            {
                _filePath = value;
                var fileName = Path.GetFileNameWithoutExtension(_filePath);
                // All temporary images for this file go into a folder named after the file under
                // the parse manager's temp directory. For example, "Deck.pptx" maps to
                // TempDirectory + "\\Deck".
                SaveDir = LOParseManager.Instance.TempDirectory + "\\" + fileName.Trim();
            }
        }

        /// <summary>
        /// Folder that GetSavePath writes into. It stays null until FilePath is assigned.
        /// </summary>
        private string SaveDir { get; set; }

        /// <summary>
        /// Optional hook that receives each non-null hyperlink built for a shape or a text run.
        /// </summary>
        public IHyperlinkParseRehandler HyperlinkParseRehandler { get; set; }

        public float OffsetZValue
        {
            get { return _offsetZValue; }
            set { _offsetZValue = value; }
        }

        /// <summary>
        /// Looked up through the file id on every access, so all factories for the same file share
        /// one manager. The same holds for the two properties that follow.
        /// </summary>
        private LORenderProgressManager RenderProgressMgr
        {
            get { return LOOpenFileProgressManager.GetInstance(_fileId).RenderMgr; }
        }

        private LOUnsupportedManager UnsupportedMgr
        {
            get { return LOOpenFileProgressManager.GetInstance(_fileId).UnsupportedMgr; }
        }

        private LOImageFileCacheManager ImageFileCacheManager
        {
            get { return LOOpenFileProgressManager.GetInstance(_fileId).ImageFileCacheMgr; }
        }

        /// <summary>
        /// Entry point for one slide item. It picks a builder by runtime type and forwards each
        /// resulting instance, together with the original item, to action. One item may lead to
        /// zero, one or several calls, and some of them happen later from asynchronous resource or
        /// render callbacks.
        /// </summary>
        public void ParseSlideItem(LOSlideItemData slideItem, Action<BaseInstance, LOSlideItemData> action = null)
        {
            try
            {
                // Wraps action so that builders deal only with instances, and so that a null
                // action becomes a no-op instead of needing a check at every call site.
                Action<BaseInstance> callback = ins =>
                {
                    if (action != null)
                    {
                        action(ins, slideItem);
                    }
                };

                if (slideItem is LOSlidePresentationNoteData)
                {
                    CreateItemPresentationNote(slideItem, callback);
                }
                else if (slideItem is LOSlideTextData)
                {
                    // Passes true for isShape. In CreateItemText that value selects the fill
                    // branch, while shapes pass false and take the mirror branch instead.
                    CreateItemText(slideItem, true, callback);
                }
                else if (slideItem is LOSlideImageData)
                {
                    // The background check is nested inside the image branch, so it is reached
                    // only for items that are both image data and background data; those get a
                    // generated fill image instead of a converted picture.
                    if (slideItem is LOSlideBackgroundData)
                    {
                        CreateItemBackground(slideItem as LOSlideBackgroundData, callback);
                    }
                    else
                    {
                        CreateItemImage(slideItem as LOSlideImageData, callback);
                    }
                }
                else if (slideItem is LOSlideOLEObjData)
                {
                    CreateItemOleObj(slideItem as LOSlideOLEObjData, callback);
                }
                else if (slideItem is LOSlideModelData)
                {
                    CreateItemModel(slideItem as LOSlideModelData, callback);
                }
                else if (slideItem is LOSlideAudioData)
                {
                    CreateItemAudio(slideItem as LOSlideAudioData, callback);
                }
                else if (slideItem is LOSlideVideoData)
                {
                    CreateItemVideo(slideItem as LOSlideVideoData, callback);
                }
                else if (slideItem is LOSlideTableData)
                {
                    CreateItemForm(slideItem as LOSlideTableData, callback);
                }
                else if (slideItem is LOSlideShapeData)
                {
                    CreateItemShape(slideItem as LOSlideShapeData, callback);
                }
                else if (slideItem is LOSlideChartData)
                {
                    CreateItemChart(slideItem as LOSlideChartData, callback);
                }
                else if (slideItem is LOSlideFormulaData)
                {
                    CreateItemFormula(slideItem, callback);
                }
                else if (slideItem is LOSlideWordCloudData)
                {
                    CreateItemWordCloud(slideItem, callback);
                }
                else if (slideItem is LOSlideActionData)
                {
                    // Action items carry no visual content; an empty BaseInstance is handed on so
                    // the caller still gets a result for this item.
                    if (callback != null)
                        callback(new BaseInstance());
                }
                else if (slideItem is LOSlideDynamicNumberData)
                {
                    CreateItemDynamicNumber(slideItem, callback);
                }
                else if (slideItem is LOSlideComboData)
                {
                    var slide = slideItem as LOSlideComboData;
                    var list = slide.slideItemList;
                    if (list != null)
                    {
                        for (int i = 0; i < list.Count; i++)
                        {
                            var itemData = list[i];
                            // A child whose xmlId does not start with "id" takes its parent
                            // combo's xmlId when the parent's does. For example, a child "shape5"
                            // inside combo "id12" is parsed as "id12". This changes the child data
                            // itself.
                            if (!itemData.xmlId.StartsWith("id"))
                            {
                                if (slideItem.xmlId.StartsWith("id"))
                                {
                                    itemData.xmlId = slideItem.xmlId;
                                }
                            }

                            // Recurses with the original action rather than the wrapped callback,
                            // so each child is reported with its own item data. Each recursive
                            // call has its own try block, so one failing child does not stop its
                            // siblings.
                            ParseSlideItem(itemData, action);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception while building is logged with the page index and swallowed, so one
                // bad item never propagates to the caller; it simply produces fewer callbacks than
                // the count predicted.
                LogHelper.Log(string.Format("## Uni Error ## Cls:LOItemInstanceFactory Func:CreateSlideItems PageIndex:{0} Info:{1}", PageIndex, e), LogHelper.LogType.Error);
            }

        }
        /// <summary>
        /// Builds a text instance from a serialized string, or else from text, padding, mirror and
        /// rotation data. When a text box has fill or an outline, the background rectangle is drawn
        /// first and reported through the same callback before the text.
        /// </summary>
        private void CreateItemText(LOSlideItemData slideItem, bool isShape, Action<BaseInstance> callback = null)
        {
            var itemDataText = new ItemDataText();
            BaseInstance item;
            // The serialized path replaces the empty data created above and reports the rebuilt
            // instance at once, skipping all layout work below.
            if (!string.IsNullOrEmpty(slideItem.NdE3dStr))
            {
                itemDataText = DataConvertUtility.ConvertJsonStringToInstance<ItemDataText>(slideItem.NdE3dStr);
                item = new ItemText(itemDataText);

                AddActionDataId(item.Data.Id, item);

                if (callback != null)
                    callback(item);
            }
            else
            {
                // The ItemText and the code below share the same itemDataText, so every field set
                // later on itemDataText shows up in the reported instance.
                item = new ItemText(itemDataText);

                if (slideItem is LOSlideTextData)
                {
                    LOSlideTextData slide = slideItem as LOSlideTextData;
                    // mathSkip returns before any callback, matching the zero count in
                    // GetSlideItemParseResultCount.
                    if (slide.mathSkip)
                    {
                        return;
                    }
                    // The text box is given a unit-rectangle path and drawn as an image first, so
                    // its fill and outline appear as a separate instance behind the text.
                    if (slide.FillInfo.type != FillType.None || slide.LineInfo.fillType != FillType.None)
                    {
                        GenerateRectangleSvger(slide);
                        RenderByImage(slideItem, callback);
                    }
                }

                if (slideItem is ITexter)
                {
                    var itemText = slideItem as ITexter;
                    TextStandardInfo textInfo = itemText.TextInfo;
                    // A header or footer replaces the plain text item with an ItemHeadFoot that
                    // wraps the same itemDataText, sized from the slide rectangle. The 2.5 is
                    // added after construction, so the wrapped data ends up 2.5 wider than the
                    // rectangle.
                    if (textInfo != null && textInfo.isHeadFoot)
                    {
                        itemDataText.Width = slideItem.rect.width;
                        itemDataText.Height = slideItem.rect.height;
                        item = new ItemHeadFoot(new ItemDataHeadFoot { textData = itemDataText });
                        itemDataText.Width += 2.5f;
                    }
                    if (slideItem is LOSlideTextData)
                    {
                        LOSlideTextData slide = slideItem as LOSlideTextData;
                        // Effects found on individual character runs are OR-ed into the item's own
                        // effect flags and written back, so a glow on any single run marks the
                        // whole text box as having a glow.
                        ImageEffectInfo textComposeAttrImageEffectInfo = ParsePPTDataTextInfo(itemDataText, textInfo, slideItem);
                        ImageEffectInfo res = slide.ImageEffectInfo;
                        res.hasPrism |= textComposeAttrImageEffectInfo.hasPrism;
                        res.hasReflectionSwitch |= textComposeAttrImageEffectInfo.hasReflectionSwitch;
                        res.hasShadow |= textComposeAttrImageEffectInfo.hasShadow;
                        res.hasShape3dRotation |= textComposeAttrImageEffectInfo.hasShape3dRotation;
                        res.hasSoftedge |= textComposeAttrImageEffectInfo.hasSoftedge;
                        res.hasGlow |= textComposeAttrImageEffectInfo.hasGlow;

                        slide.ImageEffectInfo = res;

                        
                        // Text with any image effect, and any header or footer placeholder, is
                        // registered as not fully supported, together with the instance that
                        // stands in for it.
                        if (slide.ImageEffectInfo.hasImageEffect() || IsHeadFoot(slideItem))
                        {
                            UnsupportedMgr.AddOtherUnsupportedElementDic(slide, new List<BaseInstance> { item });
                        }

                    }
                    else
                    {
                        ParsePPTDataTextInfo(itemDataText, textInfo, slideItem);
                    }
                    
                }
                // Runs after ParsePPTDataTextInfo, so the position, size and rotation taken from
                // the slide rectangle are set last and override earlier size changes on the item's
                // data.
                ParseCommonInfo(item, slideItem);
                ParseHyperlink(item, slideItem);
                if (slideItem is IGraphicInfo)
                {
                    var graphicInfo = slideItem as IGraphicInfo;
                    PaddingInfo paddingInfo = graphicInfo.PaddingInfo;

                    // Padding is rotated along with the text direction. For Rotate270, the box's
                    // left/right padding becomes the text's top/bottom; for Rotate90, right/left
                    // becomes top/bottom. Horizontal, Accumulation and Vertical keep the box padding unchanged.
                    switch (itemDataText.TextDirection)
                    {
                        case TextDirection.Horizontal:
                        case TextDirection.Accumulation:
                            itemDataText.Padding.top = paddingInfo.paddingTop;
                            itemDataText.Padding.bottom = paddingInfo.paddingBottom;
                            itemDataText.Padding.left = paddingInfo.paddingLeft;
                            itemDataText.Padding.right = paddingInfo.paddingRight;
                            break;
                        case TextDirection.Vertical:
                            itemDataText.Padding.top = paddingInfo.paddingTop;
                            itemDataText.Padding.bottom = paddingInfo.paddingBottom;
                            itemDataText.Padding.left = paddingInfo.paddingLeft;
                            itemDataText.Padding.right = paddingInfo.paddingRight;
                            break;
                        case TextDirection.Rotate270:
                            itemDataText.Padding.top = paddingInfo.paddingLeft;
                            itemDataText.Padding.bottom = paddingInfo.paddingRight;
                            itemDataText.Padding.left = paddingInfo.paddingBottom;
                            itemDataText.Padding.right = paddingInfo.paddingTop;
                            break;
                        case TextDirection.Rotate90:
                            itemDataText.Padding.top = paddingInfo.paddingRight;
                            itemDataText.Padding.bottom = paddingInfo.paddingLeft;
                            itemDataText.Padding.left = paddingInfo.paddingTop ;
                            itemDataText.Padding.right = paddingInfo.paddingBottom;
                            break;
                    }

                    // With no horizontal padding the width is widened by 0.1. For example, a
                    // 200-wide box with paddingLeft and paddingRight both 0 becomes 200.1.
                    if (paddingInfo.paddingLeft == 0 && paddingInfo.paddingRight == 0)
                    {
                        itemDataText.Width += 0.1f;
                    }
                    // Plain text boxes (isShape true) look only at the fill: a solid fill sets
                    // effectBackTypeEnum to 0, and every other fill type leaves it unchanged.
                    if (isShape)
                    {
                        switch (graphicInfo.FillInfo.type)    
                        {
                            case FillType.None:
                                break;
                            case FillType.Solid:
                                itemDataText.effectBackTypeEnum = 0;
                                break;
                            case FillType.Gradient:
                                break;
                            case FillType.Texture:
                                break;
                            case FillType.Hatch:
                                break;
                        }
                    }
                    else
                    {
                        // For shape text, a shape mirrored on exactly one axis flips its text only
                        // when it has no preset geometry or is word art. A vertical mirror adds
                        // 180 to y and a horizontal mirror adds 180 to x.
                        if (graphicInfo.MirrorInfo.vertical != graphicInfo.MirrorInfo.horizontal)
                        {
                            if (slideItem is LOSlideShapeData)
                            {
                                LOSlideShapeData slide = slideItem as LOSlideShapeData;
                                if (string.IsNullOrEmpty(slide.drawPrstgeomPrst) || slide.isWordArt)
                                {
                                    if (graphicInfo.MirrorInfo.vertical)
                                    {
                                        var localRotation = itemDataText.LocalRotation;
                                        localRotation.y += 180;
                                        itemDataText.LocalRotation = localRotation;
                                    }

                                    if (graphicInfo.MirrorInfo.horizontal)
                                    {
                                        var localRotation = itemDataText.LocalRotation;
                                        localRotation.x += 180;
                                        itemDataText.LocalRotation = localRotation;
                                    }
                                }
                            }
                        }

                    }
                    // Applies to both kinds of item: a vertical mirror also turns the text 180
                    // degrees around z, on top of any flip made above.
                    if (graphicInfo.MirrorInfo.vertical)
                    {
                        var localRotation = itemDataText.LocalRotation;
                        localRotation.z += 180;
                        itemDataText.LocalRotation = localRotation;
                    }

                }

                if (slideItem is LOSlideShapeData)
                {
                    LOSlideShapeData slide = slideItem as LOSlideShapeData;
                    var localRotation = itemDataText.LocalRotation;
                    // Subtracts the shape's own text rotation from z, so text rotated by 90 ends
                    // up 90 lower than the shape's rotation.
                    localRotation.z -= slide.txtRot;
                    itemDataText.LocalRotation = localRotation;
                    // A text rotation that is an odd multiple of 90 swaps width and height. For
                    // example, 270/90 % 2 = 1 swaps them, 180 gives 0 and keeps them, and 45 gives
                    // 0.5 and keeps them.
                    float txtRot = slide.txtRot / 90f % 2;
                    if (txtRot == 1 || txtRot == -1)
                    {
                        float width = itemDataText.Width;
                        itemDataText.Width = itemDataText.Height;
                        itemDataText.Height = width;
                    }
                }

                // Stores the padding as finally worked out, including the direction-based
                // remapping, as the default, so later resets return to these values.
                itemDataText.defaultPadding.left = itemDataText.padding.left;
                itemDataText.defaultPadding.right = itemDataText.padding.right;
                itemDataText.defaultPadding.top = itemDataText.padding.top;
                itemDataText.defaultPadding.bottom = itemDataText.padding.bottom;
                
                itemDataText.defaultPadding.hasHorizontalPadding = itemDataText.padding.hasHorizontalPadding;
                itemDataText.defaultPadding.hasVerticalPadding = itemDataText.padding.hasVerticalPadding;
                // Reported once at the end. For a text box with fill this is the second callback,
                // after the background rectangle.
                if (callback != null)
                {
                    callback(item);
                }
            }
        }

        /// <summary>
        /// True only for text data whose presentationClass is one of the four placeholder names
        /// below; shapes and all other types return false.
        /// </summary>
        public static bool IsHeadFoot(LOSlideItemData slideItem)
        {
            if (slideItem is LOSlideTextData)
            {
                switch (slideItem.presentationClass)
                {
                    case "date-time":
                    case "footer":
                    case "page-number":
                    case "header":
                        return true;
                    default:
                        return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Builds an image instance from a serialized string, or converts the picture to PNG and
        /// sizes the instance from the slide rectangle. Any shadow or edge image is reported before
        /// the picture itself.
        /// </summary>
        private void CreateItemImage(LOSlideImageData slideItem, Action<BaseInstance> callback = null)
        {
            if (!string.IsNullOrEmpty(slideItem.NdE3dStr))
            {
                var item = new ItemImageComp(DataConvertUtility.ConvertJsonStringToInstance<ItemDataImage>(slideItem.NdE3dStr));
                // ignoreOutOfSize is set on every ItemImageComp this factory creates.
                item.ignoreOutOfSize = true;

                AddActionDataId(item.Data.Id, item);

                // The serialized instance takes its file path from the item's imagePath, not from
                // the deserialized data.
                GenerateItemPath(slideItem.imagePath, item, callback);
            }
            else
            {
                // OLE thumbnails and invalid images return without a callback, matching their zero
                // count.
                if (slideItem.isOleThumb || !slideItem.IsValid)
                {
                    return;
                }
                var image = LOImageEditHandler.ConverImageDataFormat(slideItem);
                if (image != null)
                {
                    string pngImagePath = GetSavePath("FinalPic", "png");
                    // The converted PNG path is written back into the item, so the shadow step and
                    // GenerateItemPath below both read the converted file. When conversion returns
                    // null the original imagePath is used.
                    slideItem.imagePath = pngImagePath;
                    image.Save(pngImagePath, PImageFormat.Png);
                    image.Dispose();
                }

                // Called before the main instance is built, so any shadow instance reaches the
                // callback first and sits behind the picture.
                CreateImageShadowItem(slideItem, slideItem.imagePath, callback);

                var item = new ItemImageComp(new ItemDataImage());
                item.ignoreOutOfSize = true;
                if (slideItem.ImageEffectInfo.hasImageEffect())
                {
                    UnsupportedMgr.AddOtherUnsupportedElementDic(slideItem, new List<BaseInstance> { item });
                }
                ParseCommonInfo(item, slideItem);
                ParseHyperlink(item, slideItem);
                ParseMirror(item, slideItem);
                // A visible outline enlarges the image by its width on each side. For example, a
                // 100 by 50 picture with a 2-wide line becomes 104 by 54.
                if (slideItem.LineInfo.fillType != FillType.None && slideItem.LineInfo.width > 0)
                {
                    item.Data.Width += 2 * slideItem.LineInfo.width;
                    item.Data.Height += 2 * slideItem.LineInfo.width;
                }

                GenerateItemPath(slideItem.imagePath, item, callback);
            }
        }

        /// <summary>
        /// For graphic items with a shadow, 3D rotation, soft edge or glow, renders an extra effect
        /// image and reports it as its own instance before the main item. Items that are not
        /// graphic, or that have none of these effects, produce nothing.
        /// </summary>
        private void CreateImageShadowItem(LOSlideItemData slideItem, string baseImagePath, Action<BaseInstance> callback)
        {
            if (!(slideItem is IGraphicInfo))
            {
                return;
            }
            var slideItemInfo = slideItem as IGraphicInfo;

            if (slideItemInfo.ImageEffectInfo.hasShadow || slideItemInfo.ImageEffectInfo.hasShape3dRotation || slideItemInfo.ImageEffectInfo.hasSoftedge || slideItemInfo.ImageEffectInfo.hasGlow)
            {
                ShadowInfo shadowInfo = slideItemInfo.ImageEffectInfo.shadowInfo;
                var shapeInfo = slideItem as LOSlideShapeData;
                PColor theColor = PColor.White;
                if (slideItemInfo.ImageEffectInfo.hasShadow)
                {
                    SkiaSharp.SKColor color = shadowInfo.color.HexToColor().ToPColor();
                    theColor = new PColor(color.Alpha, color.Red, color.Green, color.Blue);
                }

                bool isSoftedge = slideItemInfo.ImageEffectInfo.hasSoftedge;
                bool isGlow = slideItemInfo.ImageEffectInfo.hasGlow;
                string shadowImagePath = null;
                PImage image = null;
                // Shapes with a preset geometry other than the rectangle-like ones in this list,
                // and that are not word art, are drawn again from their geometry. The others use
                // an alpha copy of the base image that was already rendered.
                if (!string.IsNullOrEmpty(shapeInfo?.drawPrstgeomPrst) && !shapeInfo.isWordArt && (shapeInfo.drawPrstgeomPrst != "rect" && shapeInfo.drawPrstgeomPrst != "round1Rect" && shapeInfo.drawPrstgeomPrst != "round2SameRect" && shapeInfo.drawPrstgeomPrst != "snip1Rect" && shapeInfo.drawPrstgeomPrst != "snip2SameRect" && shapeInfo.drawPrstgeomPrst != "snipRoundRect"))
                {
                    var drawShape = SvgDrawer.GetDrawShape(shapeInfo, PageData);
                    // An invalid geometry, or a missing base file below, returns with no shadow
                    // and no callback; the main item is still built by the caller.
                    if (!drawShape.IsValid)
                    {
                        return;
                    }
                    image = drawShape.Draw();
                }
                else
                {
                    if (!File.Exists(baseImagePath))
                    {
                        return;
                    }
                    using (var baseImage = PImage.FromFile(baseImagePath))
                    {
                        image = baseImage.CreateImageWithAlpha(0, 0, baseImage.Width, baseImage.Height);
                    }
                }

                using (image)
                {
                    // The effect image is built from the shape image and the shadow settings, with
                    // the soft-edge and glow flags passed through.
                    image = LOImageEditHandler.CreateShadowOrEdgeImage(image, shadowInfo, isSoftedge, isGlow, false);
                    shadowImagePath = GetSavePath("ShadowPic", "png");
                    image.Save(shadowImagePath, PImageFormat.Png);
                }
                var item = new ItemImageComp(new ItemDataImage());
                item.ignoreOutOfSize = true;

                // The effect instance is always registered as not fully supported. It gets no
                // ParseCommonInfo, so its position and size come from a fresh ItemDataImage.
                UnsupportedMgr.AddOtherUnsupportedElementDic(slideItem, new List<BaseInstance> { item });

                GenerateItemPath(shadowImagePath, item, callback);
            }

        }

        /// <summary>
        /// Builds a background image instance. Generated fills are cached per fill parameters and
        /// pixel size, so identical backgrounds on many pages share one PNG file.
        /// </summary>
        private void CreateItemBackground(LOSlideBackgroundData slideItem, Action<BaseInstance> callback = null)
        {
            if (!string.IsNullOrEmpty(slideItem.NdE3dStr))
            {
                var item = new ItemImageComp(DataConvertUtility.ConvertJsonStringToInstance<ItemDataImage>(slideItem.NdE3dStr));
                item.ignoreOutOfSize = true;

                AddActionDataId(item.Data.Id, item);

                // The serialized path, like the one for images, takes its file path from the
                // item's imagePath.
                GenerateItemPath(slideItem.imagePath, item, callback);
            }
            else
            {
                var item = new ItemImageComp(new ItemDataImage());
                item.ignoreOutOfSize = true;
                ParseCommonInfo(item, slideItem);
                var fillparam = slideItem.fillParam;

                //缓存相同参数图片文件(特别针对背景可能出现大量相同页的情况)
                var fileKey = $"FillParam:{fillparam}"
                  + $",DrawSize:{(int)slideItem.rect.width},{(int)slideItem.rect.height}";
                LOImageFileCache cache;
                // Double-checked lookup: a cache hit skips locking completely; on a miss the key
                // is locked and checked again, so two threads with the same key generate the file
                // only once.
                if (!ImageFileCacheManager.TryGetCache(fileKey, out cache))
                {
                    // Interning maps equal key strings to one object, so Monitor locks on the same
                    // instance for every thread that uses the same parameters. Only identical keys
                    // block each other. For example, rectangles 960.4 by 540.9 and 960.9 by 540.2
                    // both give the key part "DrawSize:960,540".
                    string interned = String.Intern(fileKey);
                    System.Threading.Monitor.Enter(interned);//确保相同参数同一时刻只处理一份
                    try
                    {
                        if (!ImageFileCacheManager.TryGetCache(fileKey, out cache))
                        {
                            string pngImagePath = GetSavePath("background", "png");
                            using (PImage image = PImageAdapter.ImageFillHandler.Generate(fillparam, (int)(slideItem.rect.width), (int)(slideItem.rect.height)))
                            {
                                if (image != null)
                                {
                                    image.Save(pngImagePath, PImageFormat.Png);
                                }
                                else
                                {
                                    // When fill generation fails, a cleared image is saved under
                                    // the same path, so the cache still gets an entry and later
                                    // pages with this key reuse it without trying again.
                                    LogHelper.LogError("背景生成失败:" + fileKey);
                                    using (var backImg = PImage.Clear)
                                    {
                                        backImg.Save(pngImagePath, PImageFormat.Png);
                                    }
                                }
                            }
                            cache = new LOImageFileCache(pngImagePath);
                            ImageFileCacheManager.Cache(fileKey, cache);
                        }
                    }
                    finally
                    {
                        Monitor.Exit(interned);
                    }
                }

                // Cached and fresh results both report the shared cache file path, not a copy per
                // page.
                GenerateItemPath(cache.FilePath, item, callback);
            }
        }


        /// <summary>
        /// Builds an audio instance and copies its media into the resource cache before the
        /// callback. Without an existing file and without a serialized string there is no callback
        /// at all.
        /// </summary>
        private void CreateItemAudio(LOSlideAudioData audioData, Action<BaseInstance> callback = null)
        {
            ItemAudio itemAudio;
            string orgPath;
            if (!string.IsNullOrEmpty(audioData.NdE3dStr))
            {
                var itemDataAudio = DataConvertUtility.ConvertJsonStringToInstance<ItemDataAudio>(audioData.NdE3dStr);
                itemAudio = new ItemAudio(itemDataAudio);
                AddActionDataId(itemAudio.Data.Id, itemAudio);

                // For serialized audio the source path is the deserialized AbsolutePath; for
                // parsed audio it is ResPath.
                orgPath = itemAudio.Data.AbsolutePath;
            }
            else
            {

                itemAudio = new ItemAudio(new ItemDataAudio());
                ParseCommonInfo(itemAudio, audioData);
                ParseAudioSetting(itemAudio.ItemDataAudio, audioData);
                GenerateAudioIcon(itemAudio.ItemDataAudio, audioData);

                orgPath = audioData.ResPath;
            }

            // A serialized string is enough even when its path does not exist, matching
            // GetSlideItemParseResultCount.
            if (!string.IsNullOrEmpty(orgPath) && File.Exists(orgPath) || !string.IsNullOrEmpty(audioData.NdE3dStr))
            {
                if (audioData.ImageEffectInfo.hasImageEffect())
                {
                    UnsupportedMgr.AddOtherUnsupportedElementDic(audioData, new List<BaseInstance> { itemAudio });
                }
                // The callback fires inside the cache completion, so it may come later than this
                // method's return, and it fires even when resDic is null.
                ResFactory.Instance.SaveLocalResourceToCache(orgPath, (resDic, errorMsg) =>
                {
                    if (resDic != null)
                    {
                        // Each entry overwrites ResFile and AbsolutePath, so with several entries
                        // the last one is kept.
                        foreach (var kv in resDic)
                        {
                            itemAudio.Data.ResFile = kv.Key;
                            itemAudio.Data.AbsolutePath = kv.Value;
                        }
                    }
                    if (callback != null)
                    {
                        callback(itemAudio);
                    }
                });
            }
        }

        /// <summary>
        /// Builds a video instance the same way as audio, except that a missing file falls back to
        /// RenderByImage instead of giving no result.
        /// </summary>
        private void CreateItemVideo(LOSlideVideoData videoData, Action<BaseInstance> callback = null)
        {
            ItemVideo itemVideo;
            string orgPath;
            if (!string.IsNullOrEmpty(videoData.NdE3dStr))
            {
                var itemVideoData = DataConvertUtility.ConvertJsonStringToInstance<ItemDataVideo>(videoData.NdE3dStr);
                itemVideo = new ItemVideo(itemVideoData);
                AddActionDataId(itemVideo.Data.Id, itemVideo);
                orgPath = itemVideo.Data.AbsolutePath;
            }
            else
            {
                itemVideo = new ItemVideo(new ItemDataVideo());
                ParseCommonInfo(itemVideo, videoData);
                ParseVideoSetting(itemVideo.ItemVideoData, videoData);
                orgPath = videoData.ResPath;
            }
            if (!string.IsNullOrEmpty(orgPath) && File.Exists(orgPath) || !string.IsNullOrEmpty(videoData.NdE3dStr))
            {
                if (videoData.ImageEffectInfo.hasImageEffect())
                {
                    UnsupportedMgr.AddOtherUnsupportedElementDic(videoData, new List<BaseInstance> { itemVideo });
                }
                ResFactory.Instance.SaveLocalResourceToCache(orgPath, (resDic, errorMsg) =>
                {
                    if (resDic != null)
                    {
                        foreach (var kv in resDic)
                        {
                            itemVideo.Data.ResFile = kv.Key;
                            // The cached path goes to VideoPath on the video data, while audio
                            // writes AbsolutePath instead.
                            itemVideo.ItemVideoData.VideoPath = kv.Value;
                        }
                    }
                    if (callback != null)
                    {
                        callback(itemVideo);
                    }
                });
            }
            else
            {
                // With no usable file the item is rendered as a picture; RenderByImage draws video
                // only through the OLE path when the item carries binary data.
                RenderByImage(videoData, callback);
            }
        }

        /// <summary>
        /// Only serialized models are built; anything else produces no instance and no callback.
        /// </summary>
        private void CreateItemModel(LOSlideModelData modelData, Action<BaseInstance> callback = null)
        {
            ItemModel itemModel = null;
            if (!string.IsNullOrEmpty(modelData.NdE3dStr))
            {
                itemModel = new ItemModel(DataConvertUtility.ConvertJsonStringToInstance<ItemDataModel>(modelData.NdE3dStr));
                AddActionDataId(itemModel.Data.Id, itemModel);


            }
            if (itemModel != null)
            {
                // Models go through a cache-file queue, not straight to the resource factory, and
                // the callback runs when the queue finishes this model.
                LOCacheFileQueue<ItemModel>.Enqueue(itemModel, delegate (Dictionary<string, string> resDic, string errorMsg)
                {
                    if (resDic != null)
                    {
                        foreach (KeyValuePair<string, string> current in resDic)
                        {
                            itemModel.Data.ResFile = current.Key;
                            // Double slashes are collapsed in AbsolutePath only; thumbPath
                            // receives the raw cached path unchanged.
                            itemModel.Data.AbsolutePath = current.Value.Replace("//", "/"); ;
                            // Marks the model as not needing further processing once its file is
                            // cached.
                            itemModel.ItemModelData.modelProgres = ItemDataModel.ModelProgres.NO;

                            itemModel.ItemModelData.thumbPath = current.Value; 

                        }
                    }
                    if (callback != null)
                    {
                        callback(itemModel);
                    }
                }
            );
            }

            
        }


        /// <summary>
        /// Builds a table from a serialized string, or else requests an SVG rendering of its binary
        /// data through RenderBySVG.
        /// </summary>
        private void CreateItemForm(LOSlideTableData tableData, Action<BaseInstance> callback = null)
        {
            ItemFormComp item = null;

            if (!string.IsNullOrEmpty(tableData.NdE3dStr))
            {
                item = new ItemFormComp(DataConvertUtility.ConvertJsonStringToInstance<ItemDataForm>(tableData.NdE3dStr));
                AddActionDataId(item.Data.Id, item);
                if (callback != null)
                    callback(item);
            }
            else
            {
                RenderBySVG(tableData, callback);
            }
        }

        /// <summary>
        /// Draws a shape as an image and, when it holds text, adds a text instance on top. The
        /// image result is reported first.
        /// </summary>
        private void CreateItemShape(LOSlideShapeData shapeData, Action<BaseInstance> callback = null)
        {
            ItemShape2D item = null;

            if (!string.IsNullOrEmpty(shapeData.NdE3dStr))
            {
                item = new ItemShape2D(DataConvertUtility.ConvertJsonStringToInstance<ItemDataShape2D>(shapeData.NdE3dStr));

                AddActionDataId(item.Data.Id, item);

                if (callback != null)
                    callback(item);
            }
            else
            {
                // mathSkip returns before any callback, matching the zero count.
                if (shapeData.mathSkip)
                {
                    return;
                }
                // The rectangle is saved and restored around RenderByImage, so the text step
                // starts from the shape's original rectangle whatever the drawing step left in it.
                SlideRect rect = shapeData.rect;
                RenderByImage(shapeData, callback);
                shapeData.rect = rect;
                if (shapeData.TextInfo != null && !string.IsNullOrEmpty(shapeData.TextInfo.textContent))
                {
                    // A non-empty textArea narrows shapeData.rect to the text region; the change
                    // stays on the shape data after this call.
                    if (shapeData.textArea != Rect.zero)
                    {
                        ApplyTextArea(shapeData.textArea,shapeData.rotation, ref shapeData.rect);
                    }
                   
                    // Passes false for isShape, which takes the mirror branch in CreateItemText
                    // instead of the fill branch.
                    CreateItemText(shapeData, false, callback);
                }
            }
        }

        /// <summary>
        /// Word clouds are built only from a serialized string; otherwise nothing is reported.
        /// </summary>
        private void CreateItemWordCloud(LOSlideItemData slideItem, Action<BaseInstance> callback = null)
        {
            ItemWordCloud item = null;
            if (!string.IsNullOrEmpty(slideItem.NdE3dStr))
            {
                item = new ItemWordCloud(DataConvertUtility.ConvertJsonStringToInstance<ItemDataWordCloud>(slideItem.NdE3dStr));
                AddActionDataId(item.Data.Id, item);

                if (callback != null)
                    callback(item);
            }
        }

        /// <summary>
        /// Dynamic numbers are built only from a serialized string; otherwise nothing is reported.
        /// </summary>
        private void CreateItemDynamicNumber(LOSlideItemData slideItem, Action<BaseInstance> callback = null)
        {
            ItemDynamicNumber item = null;
            if (!string.IsNullOrEmpty(slideItem.NdE3dStr))
            {
                item = new ItemDynamicNumber(DataConvertUtility.ConvertJsonStringToInstance<ItemDynamicNumberData>(slideItem.NdE3dStr));
                AddActionDataId(item.Data.Id, item);

                if (callback != null)
                    callback(item);
            }
        }

        /// <summary>
        /// Rewrites the note's own text to rich-text markup and reports a null instance as a
        /// completion signal; empty text returns without any callback. Callers must accept null.
        /// </summary>
        private void CreateItemPresentationNote(LOSlideItemData slideItem, Action<BaseInstance> callback = null)
        {
            var slide = slideItem as LOSlidePresentationNoteData;
            if (!string.IsNullOrEmpty(slideItem.NdE3dStr))
            {
                // A serialized string is used as the note text exactly as given, with none of the
                // markup below.
                slide.TextInfo.textContent = slideItem.NdE3dStr;
            }
            else
            {
                if (!string.IsNullOrEmpty(slide.TextInfo.textContent))
                {
                    // Tags wrap in order bold, underline, italic, then size. For example, "Hi" in
                    // bold italic at size 18 becomes "<size=18><I><B>Hi</B></I></size>".
                    if (slide.TextInfo.isTextBold)
                    {
                        slide.TextInfo.textContent = "<B>" + slide.TextInfo.textContent + "</B>";
                    }
                    if (slide.TextInfo.isTextUnderLine)
                    {
                        slide.TextInfo.textContent = "<U>" + slide.TextInfo.textContent + "</U>";
                    }
                    if (slide.TextInfo.isTextItalic)
                    {
                        slide.TextInfo.textContent = "<I>" + slide.TextInfo.textContent + "</I>";
                    }
                    slide.TextInfo.textContent = string.Format("<size={0}>{1}</size>", slide.TextInfo.textFontSize, slide.TextInfo.textContent);
                }
                else
                {
                    return;
                }
            }
            if (callback != null) callback(null);
        }


        /// <summary>
        /// Builds a chart from a serialized string, or else requests an SVG rendering of its binary
        /// data through RenderBySVG. A null item returns without a callback.
        /// </summary>
        private void CreateItemChart(LOSlideChartData chartData, Action<BaseInstance> callback = null)
        {
            if (chartData == null)
            {
                return;
            }
            ItemChart item = null;
            if (!string.IsNullOrEmpty(chartData.NdE3dStr))
            {
                item = new ItemChart(DataConvertUtility.ConvertJsonStringToInstance<ItemDataChart>(chartData.NdE3dStr));
                AddActionDataId(item.Data.Id, item);

                if (callback != null)
                    callback(item);
            }
            else
            {
                RenderBySVG(chartData, callback);
            }
        }

        /// <summary>
        /// Builds a formula from a serialized string and caches its file, or else draws it from
        /// binary data. .ppt files use the OLE image path; other files use SVG rendering unless
        /// mathSkip is set.
        /// </summary>
        private void CreateItemFormula(LOSlideItemData slideItem, Action<BaseInstance> callback = null)
        {
            if (slideItem is LOSlideFormulaData)
            {
                ItemMathComp itemMath = null;
                if (!string.IsNullOrEmpty(slideItem.NdE3dStr))
                {
                    itemMath = new ItemMathComp(DataConvertUtility.ConvertJsonStringToInstance<ItemDataMath>(slideItem.NdE3dStr));
                    AddActionDataId(itemMath.Data.Id, itemMath);

                    // The formula callback waits for the resource cache to finish, like audio, and
                    // the last entry sets ResFile and AbsolutePath.
                    ResFactory.Instance.SaveLocalResourceToCache(itemMath.Data.AbsolutePath, (resDic, errorMsg) =>
                                    {
                                        if (resDic != null)
                                        {
                                            foreach (var kv in resDic)
                                            {
                                                itemMath.Data.ResFile = kv.Key;
                                                itemMath.Data.AbsolutePath = kv.Value;
                                            }
                                        }
                                        if (callback != null)
                                        {
                                            callback(itemMath);
                                        }
                                    });
                }
                else
                {
                    var slide = slideItem as LOSlideFormulaData;
                    // The format is taken from the extension of FilePath, so FilePath must be set
                    // before formulas are parsed.
                    if (Path.GetExtension(FilePath) == ".ppt")
                    {
                        //有可能会报错
                        ItemImageComp item = new ItemImageComp(new ItemDataImage());
                        item.ignoreOutOfSize = true;
                        ParseCommonInfo(item, slideItem);
                        DrawOleObject(slideItem, item, callback);
                    }
                    else
                    {
                        if (!slide.mathSkip)
                        {
                            RenderBySVG(slide, callback);
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Chooses among three ways to show an embedded object: draw it from binary data, link the
        /// embedded file as an extended-file item, or show its thumbnail image.
        /// </summary>
        private void CreateItemOleObj(LOSlideOLEObjData oleData, Action<BaseInstance> callback = null)
        {
            // With a .ppt source, or core version "63", and no resource path, the object is drawn
            // from its binary data.
            if ((Path.GetExtension(this.FilePath) == ".ppt" ||
                 LOParseManager.Instance.LOCoreVersion == "63") && string.IsNullOrEmpty(oleData.ResPath))
            {
                var item = new ItemImageComp(new ItemDataImage());//提供素材OLE对象,无解析文件
                item.ignoreOutOfSize = true;
                ParseCommonInfo(item, oleData);
                ParseHyperlink(item, oleData);
                DrawOleObject(oleData, item, callback);
            }
            else
            {
                // A resource that is not a .bin file and is shown as an icon becomes a file item.
                // A missing file is logged as a warning and gives no callback.
                if (Path.GetExtension(oleData.ResPath) != ".bin" && oleData.ShowIcon)
                {
                    if (!string.IsNullOrEmpty(oleData.ResPath) && File.Exists(oleData.ResPath))
                    {
                        // The file item gets position and size but no hyperlink parsing, unlike
                        // the image paths of this method.
                        var item = new ItemExtendFile();
                        ParseCommonInfo(item, oleData);
                        item.SetFilePath(oleData.ResPath);

                        if (callback != null)
                        {
                            callback(item);
                        }
                    }
                    else
                    {
                        LogHelper.Log("插入对象的路径不存在:" + oleData.ResPath, LogHelper.LogType.Warning);
                    }
                }
                else
                {
                    // Otherwise the thumbnail image is used. A missing thumbnail gives no callback
                    // and no log entry.
                    if (!string.IsNullOrEmpty(oleData.ThumbImagePath) && File.Exists(oleData.ThumbImagePath))
                    {
                        var item = new ItemImageComp(new ItemDataImage());
                        item.ignoreOutOfSize = true;
                        ParseCommonInfo(item, oleData);
                        // Path setting, registration and the callback all happen in the completion
                        // passed to ConverOleDataFormat, after the thumbnail has been converted
                        // for the object's rectangle size.
                        LOImageEditHandler.ConverOleDataFormat(oleData, oleData.rect.width, oleData.rect.height, () =>
                        {
                            GenerateItemPath(oleData.ThumbImagePath, item, callback);
                            UnsupportedMgr.AddOtherUnsupportedElementDic(oleData, new List<BaseInstance> { item });
                            LogHelper.Log("暂不支持显示.bin文件的插入对象", LogHelper.LogType.Warning);
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Sets position, size and z-only rotation from the slide rectangle. Each call also uses up
        /// one depth step through ParseItemPos, so calling it again for the same item pushes later
        /// items further along z.
        /// </summary>
        private void ParseCommonInfo(BaseInstance item, LOSlideItemData slideItem)
        {
            if (item != null && slideItem != null)
            {
                var data = item.Data;
                if (data != null)
                {
                    data.LocalPosition = ParseItemPos(slideItem);
                    data.Width = slideItem.rect.width;
                    data.Height = slideItem.rect.height;
                    // Only the z axis carries the slide rotation; x and y are reset to 0, which
                    // drops any flip stored in LocalRotation before this call.
                    data.LocalRotation = new Vector3(0, 0, slideItem.rotation);
                }
            }
            else
            {
                // Throws instead of returning; the exception ends up in ParseSlideItem's catch,
                // which logs it and drops the item.
                throw new Exception("## Uni Exception ## Cls:LOItemInstanceFactory Func:ParseCommonInfo Exception:ItemData or slideItem is null");
            }
        }

        /// <summary>
        /// Applies the item's hyperlink only when the instance accepts hyperlinks and the data
        /// provides one. The stored hyperlink is read back and passed to the rehandler when it is
        /// non-null.
        /// </summary>
        private void ParseHyperlink(BaseInstance item, LOSlideItemData slideItem)
        {
            if (item is IHyperlinkInstance && slideItem is IHyperlinker)
            {
                var hyperlink = slideItem as IHyperlinker;
                var itemInstance = item as IHyperlinkInstance;
                itemInstance.SetHyperlinkData(AdapterHyperlinkData(hyperlink.HyperlinkInfo));
                var hyperlinkData = itemInstance.GetHyperlinkData();
                if (hyperlinkData != null && this.HyperlinkParseRehandler != null)
                {
                    this.HyperlinkParseRehandler.Handle(hyperlinkData);
                }
            }
        }

        /// <summary>
        /// Mirrors by negating scale: a horizontal mirror makes x negative and a vertical mirror
        /// makes y negative. For example, scale (1,1,1) with both flags set becomes (-1,-1,1).
        /// </summary>
        private void ParseMirror(BaseInstance item, LOSlideItemData slideItem)
        {
            if (item != null && slideItem is IGraphicInfo)
            {
                var graphicInfo = slideItem as IGraphicInfo;
                Vector3 localScale = item.Data.LocalScale;
                if (graphicInfo.MirrorInfo.horizontal)
                {
                    localScale.x *= -1;
                }
                if (graphicInfo.MirrorInfo.vertical)
                {
                    localScale.y *= -1;
                }

                item.Data.LocalScale = localScale;
            }
        }

        /// <summary>
        /// Works out the item's center from its slide rectangle and rotation and moves it into
        /// page-centered coordinates with y pointing up. Each call takes the current depth and then
        /// lowers it for the next item.
        /// </summary>
        private Vector3 ParseItemPos(LOSlideItemData slideItem)
        {
            float width = slideItem.rect.width;
            float height = slideItem.rect.height;
            var left = slideItem.rect.x;
            var top = slideItem.rect.y;
            var rotation = slideItem.rotation;

            var calcCenterX = 0f;
            var calcCenterY = 0f;
            // Unrotated example: x=100, y=50, width 200, height 100 gives center (200, 100). On a
            // 960 by 540 page that is (-280, 170) after the shift below.
            if (rotation == 0)
            {
                calcCenterX = left + width * 0.5f;
                calcCenterY = top + height * 0.5f;
            }
            else
            {
                // Angle, in degrees, of the rectangle's diagonal measured from the height side,
                // with half the diagonal as the radius. For a 100 by 100 square that is 45 degrees
                // and about 70.71.
                var atatnR = Mathf.Atan2(width, height) * Mathf.Rad2Deg; //*基础长宽之间的夹角
                var radius = Mathf.Sqrt(width * width + height * height) * 0.5f;//*内切矩形的对角线
                // Positive rotations are moved into the range -360 to 0 and the magnitude is then
                // used. For example, 30 becomes -330 and then 330, while -90 stays -90 and becomes
                // 90.
                if (rotation > 0)//*归一化到 -360 - 0 之间
                {
                    rotation = rotation - 360;
                }
                //由于坐标原点顺时针旋转会出现正数 但是实际是逆时针旋转 所以要做此处理
                var newRotation = Mathf.Abs(rotation);

                // An exact float equality with 90 or 270 plus the diagonal angle places the center
                // by adding or subtracting the radius along x only, with y kept at top.
                if (newRotation == 90 + atatnR || newRotation == 270 + atatnR)//时钟旋转90度以及逆时针旋转90度
                {//直接将半径加到X上即可计算出坐标
                    if (newRotation == 90 + atatnR)
                    {
                        calcCenterX = left - radius;
                    }
                    else
                    {
                        calcCenterX = left + radius;
                    }
                    calcCenterY = top;
                }
                else
                {
                    // The degree difference is scaled to radians for Sin and Cos. For a 100 by 100
                    // square with rotation 90 (turned into 270): sin(-225 degrees)*70.71 is about
                    // 50 and cos is about -50, so from (100, 50) the center becomes (150, 0).
                    calcCenterX = left + Mathf.Sin(0.017453292f * (atatnR - newRotation)) * radius;
                    calcCenterY = top + Mathf.Cos(0.017453292f * (atatnR - newRotation)) * radius;
                }
            }
            // Moves the origin to the page center. x grows to the right, and y is flipped so that
            // points above the middle are positive; both branches of the y expression reduce to
            // PageHeight/2 - centerY.
            var posX = calcCenterX - PageWidth * 0.5f;
            var posY = calcCenterY > PageHeight * 0.5f ? -(calcCenterY - PageHeight * 0.5f) : PageHeight * 0.5f - calcCenterY;
            var item_pos = new Vector3(posX, posY, _zValue);
            // Lowered after reading, so items positioned earlier end up at larger z than later
            // ones.
            _zValue += _offsetZValue;//*只能这么做 才能使图片重叠部分的效果很好
            return item_pos;
        }

        /// <summary>
        /// Copies the text, paragraphs, direction, base style and per-run effects from the parsed
        /// text info into itemDataText. It returns the OR of all run image-effect flags for the
        /// caller to merge.
        /// </summary>
        private ImageEffectInfo ParsePPTDataTextInfo(ItemDataText itemDataText, TextStandardInfo textInfo, LOSlideItemData slideItem)
        {
            ImageEffectInfo imageEffectInfo = new ImageEffectInfo();
            itemDataText.Text = textInfo.textContent;
            itemDataText.ParagraphInfo = ParseParagraph(textInfo, itemDataText.Text);
            itemDataText.IsInfinityLineWidth = textInfo.wrapOption;
            itemDataText.ColumnCount = textInfo.textColumnNumber;
            itemDataText.ColumnInterval = textInfo.textColumnSpace;
            // Orientations not listed leave TextDirection at its current value.
            switch (textInfo.textOrientation)
            {
                case TextOrientationType.None:
                    {
                        itemDataText.TextDirection = TextDirection.Horizontal;
                        break;
                    }
                case TextOrientationType.EA_Vert:
                    {
                        itemDataText.TextDirection = TextDirection.Vertical;
                        break;
                    }
                case TextOrientationType.Vert:
                    {
                        itemDataText.TextDirection = TextDirection.Rotate90;
                        break;
                    }
                case TextOrientationType.Vert270:
                    {
                        itemDataText.TextDirection = TextDirection.Rotate270;
                        break;
                    }
                case TextOrientationType.WordArtVert:
                    {
                        itemDataText.TextDirection = TextDirection.Accumulation;
                        break;
                    }
            }

            itemDataText.RichInfo.size = textInfo.textFontSize;
            itemDataText.RichInfo.fontFamilyName = textInfo.textFont;
            // Letter spacing is divided by 1000 before the centimeter-to-pixel conversion; runs
            // use the same conversion in ParseParagraphRichEffect.
            itemDataText.RichInfo.characterSpacing = ParagraphUnitConverter.CentimeterToPixel(textInfo.letterSpacing / 1000f);
            itemDataText.RichInfo.color = ColorTool.HexToColor(textInfo.textColor);
            // An empty value or the literal "transparent" gives a clear background instead of
            // parsing a color.
            if (!string.IsNullOrEmpty(textInfo.textBackGroundColor) && textInfo.textBackGroundColor != "transparent")
            {
                itemDataText.RichInfo.backgroundColor = ColorTool.HexToColor(textInfo.textBackGroundColor);
            }
            else
            {
                itemDataText.RichInfo.backgroundColor = UnityEngine.Color.clear;
            }

            itemDataText.RichInfo.isShadow = textInfo.isTextShadowed;
            itemDataText.RichInfo.isBold = textInfo.isTextBold;
            itemDataText.RichInfo.isUnderline = textInfo.isTextUnderLine;
            itemDataText.RichInfo.isStrike = textInfo.isTextStrikethrough;
            itemDataText.RichInfo.isItalic = textInfo.isTextItalic;
            // Assumes ParagraphInfo has one entry per textParagraphInfoList entry, which
            // ParseParagraph produces from the same list.
            for (int i = 0; i < textInfo.textParagraphInfoList.Count; i++)
            {
                TextParagraphInfo textParagraphInfo = textInfo.textParagraphInfoList[i];
                for (int j = 0; j < textParagraphInfo.charAttrSetList.Count; j++)
                {
                    CharAttrSet charAttrSet = textParagraphInfo.charAttrSetList[j];
                    ParseParagraphRichEffect(itemDataText.ParagraphInfo[i], charAttrSet, textInfo);
                    if (charAttrSet.ImageEffectInfo.hasImageEffect())
                    {
                        imageEffectInfo.hasPrism |= charAttrSet.ImageEffectInfo.hasPrism;
                        imageEffectInfo.hasReflectionSwitch |= charAttrSet.ImageEffectInfo.hasReflectionSwitch;
                        imageEffectInfo.hasShadow |= charAttrSet.ImageEffectInfo.hasShadow;
                        imageEffectInfo.hasShape3dRotation |= charAttrSet.ImageEffectInfo.hasShape3dRotation;
                        imageEffectInfo.hasSoftedge |= charAttrSet.ImageEffectInfo.hasSoftedge;
                        imageEffectInfo.hasGlow |= charAttrSet.ImageEffectInfo.hasGlow;
                    }
                }
            }
            // A vertical layout forces Vertical direction after the orientation switch above, so
            // it wins over Rotate90, Rotate270 and the other orientations.
            if (textInfo.textInfoLayout == TextVerticalLayoutType.Vertical)
            {
                itemDataText.TextDirection = TextDirection.Vertical;
            }
            ParseTextInfoLayout(textInfo, itemDataText);
            // Both NoArrangement and IndentationText give NoAdaptionButWrapText; any other
            // arrangement value keeps the default.
            switch (textInfo.textBoxArrangementType)
            {
                case TextBoxArrangementType.NoArrangement:
                    itemDataText.TextAdaption = TextAdaption.NoAdaptionButWrapText;
                    break;
                case TextBoxArrangementType.IndentationText:
                    itemDataText.TextAdaption = TextAdaption.NoAdaptionButWrapText;
                    break;
                case TextBoxArrangementType.ChangeTextBoxByContent:
                    itemDataText.TextAdaption = TextAdaption.IndentWhenOverflowed;
                    break;
            }
            // With exactly one paragraph holding one run, that run's size and color replace the
            // box-level values set above.
            if (textInfo.textParagraphInfoList.Count == 1 && textInfo.textParagraphInfoList[0].charAttrSetList.Count == 1)
            {
                CharAttrSet charAttrSet = textInfo.textParagraphInfoList[0].charAttrSetList[0];
                itemDataText.RichInfo.size = charAttrSet.size;
                itemDataText.RichInfo.color = charAttrSet.FillInfo.colorInfo.RealColor.ToUnityColor32();
            }
            itemDataText.FillFull = textInfo.prstTxWarp;

            return imageEffectInfo;
        }

        /// <summary>
        /// Maps the parsed horizontal and vertical alignment strings to one VerticalAlign value.
        /// The mapping depends on the source extension; other extensions, or empty or unknown
        /// strings, leave VerticalAlign unchanged.
        /// </summary>
        private void ParseTextInfoLayout(TextStandardInfo textInfo, ItemDataText itemDataText)
        {
            if (Path.GetExtension(FilePath) == ".ppt")
            {
                // For .ppt vertical text the roles of the two axes swap: the horizontal alignment
                // chooses Lower, Middle or Upper. For example, vertical "middle" with horizontal
                // "left" gives LowerCenter, and "justify" with "right" gives Upper.
                if (textInfo.textInfoLayout == TextVerticalLayoutType.Vertical)
                {
                    if (!string.IsNullOrEmpty(textInfo.textHorizontalAlign))
                    {
                        if (!string.IsNullOrEmpty(textInfo.textVerticalAlign))
                        {
                            if (textInfo.textVerticalAlign == "middle")
                            {
                                switch (textInfo.textHorizontalAlign)
                                {
                                    case "left":
                                        itemDataText.VerticalAlign = VerticalAlign.LowerCenter;
                                        break;
                                    case "center":
                                        itemDataText.VerticalAlign = VerticalAlign.MiddleCenter;
                                        break;
                                    case "right":
                                        itemDataText.VerticalAlign = VerticalAlign.UpperCenter;
                                        break;
                                    default:
                                        break;
                                }
                            }
                            else if (textInfo.textVerticalAlign == "justify")
                            {
                                switch (textInfo.textHorizontalAlign)
                                {
                                    case "left":
                                        itemDataText.VerticalAlign = VerticalAlign.Lower;
                                        break;
                                    case "center":
                                        itemDataText.VerticalAlign = VerticalAlign.Middle;
                                        break;
                                    case "right":
                                        itemDataText.VerticalAlign = VerticalAlign.Upper;
                                        break;
                                    default:
                                        break;
                                }
                            }


                        }
                    }
                }
                else
                {
                    // For .ppt horizontal text, only horizontal "center" or "justify" set
                    // anything: center gives the centered variants, and justify gives plain Upper,
                    // Middle or Lower.
                    if (!string.IsNullOrEmpty(textInfo.textVerticalAlign))
                    {
                        if (!string.IsNullOrEmpty(textInfo.textHorizontalAlign))
                        {
                            if (textInfo.textHorizontalAlign == "center")
                            {
                                switch (textInfo.textVerticalAlign)
                                {
                                    case "top":
                                        itemDataText.VerticalAlign = VerticalAlign.UpperCenter;
                                        break;
                                    case "middle":
                                        itemDataText.VerticalAlign = VerticalAlign.MiddleCenter;
                                        break;
                                    case "bottom":
                                        itemDataText.VerticalAlign = VerticalAlign.LowerCenter;
                                        break;
                                    default:
                                        break;
                                }
                            }
                            else if (textInfo.textHorizontalAlign == "justify")
                            {
                                switch (textInfo.textVerticalAlign)
                                {
                                    case "top":
                                        itemDataText.VerticalAlign = VerticalAlign.Upper;
                                        break;
                                    case "middle":
                                        itemDataText.VerticalAlign = VerticalAlign.Middle;
                                        break;
                                    case "bottom":
                                        itemDataText.VerticalAlign = VerticalAlign.Lower;
                                        break;
                                    default:
                                        break;
                                }
                            }
                        }
                    }
                }
            }
            else if (Path.GetExtension(FilePath) == ".pptx")
            {
                // For .pptx any horizontal value other than "center" counts as non-centered. For
                // example, "left" with vertical "bottom" gives Lower, while "center" with "bottom"
                // gives LowerCenter.
                if (!string.IsNullOrEmpty(textInfo.textVerticalAlign))
                {
                    if (!string.IsNullOrEmpty(textInfo.textHorizontalAlign))
                    {
                        if (textInfo.textHorizontalAlign == "center")
                        {
                            switch (textInfo.textVerticalAlign)
                            {
                                case "top":
                                    itemDataText.VerticalAlign = VerticalAlign.UpperCenter;
                                    break;
                                case "middle":
                                    itemDataText.VerticalAlign = VerticalAlign.MiddleCenter;
                                    break;
                                case "bottom":
                                    itemDataText.VerticalAlign = VerticalAlign.LowerCenter;
                                    break;
                                default:
                                    break;
                            }
                        }
                        else
                        {
                            switch (textInfo.textVerticalAlign)
                            {
                                case "top":
                                    itemDataText.VerticalAlign = VerticalAlign.Upper;
                                    break;
                                case "middle":
                                    itemDataText.VerticalAlign = VerticalAlign.Middle;
                                    break;
                                case "bottom":
                                    itemDataText.VerticalAlign = VerticalAlign.Lower;
                                    break;
                                default:
                                    break;
                            }
                        }

                    }
                }
            }

        }

        /// <summary>
        /// Applies one character-attribute run to the matching characters of a paragraph:
        /// hyperlink, size, spacing, fill, background, font, outline, underline, strike, baseline
        /// offset and case.
        /// </summary>
        private void ParseParagraphRichEffect(Paragraph paragraph, CharAttrSet charAttr, TextStandardInfo textInfo)
        {
            List<CharInfo> list = new List<CharInfo>();
            // The run's absolute start and end are made relative to the paragraph, with the end
            // excluded. For example, a paragraph starting at 10 and a run from 12 to 15 touches
            // characters 2, 3 and 4, stopping early if the paragraph is shorter.
            for (int i = charAttr.startIndex - paragraph.startIndex; i < charAttr.endIndex - paragraph.startIndex; i++)
            {
                if (i >= paragraph.charInfos.Count)
                {
                    break;
                }
                list.Add(paragraph.charInfos[i]);
            }
            // The hyperlink is built once per run and passed to the rehandler once, then shared by
            // every character in the run.
            IHyperlinkData hyperlinkData = AdapterHyperlinkData(charAttr.HyperlinkInfo);
            if (hyperlinkData != null && this.HyperlinkParseRehandler != null)
            {
                this.HyperlinkParseRehandler.Handle(hyperlinkData);
            }
            for (int j = 0; j < list.Count; j++)
            {
                CharInfo charInfo = list[j];

                // A target ending in "noaction" still underlines the characters, although
                // AdapterHyperlinkData may build no URL link for it.
                if (!string.IsNullOrEmpty(charAttr.HyperlinkInfo.target) && charAttr.HyperlinkInfo.target.EndsWith("noaction"))
                {
                    charInfo.isUnderline = true;
                }



                // Normal and clicked colors are both the run's fill color, so clicking does not
                // change the color.
                charInfo.hyperlinkInfo = new CharHyperlinkInfo
                {
                    isClicked = false,//当前点击状态
                    hyperlinkData = hyperlinkData,
                    normalColor = charAttr.FillInfo.colorInfo.RealColor.ToUnityColor32(),
                    clickColor = charAttr.FillInfo.colorInfo.RealColor.ToUnityColor32(),

                };
                // Run size is multiplied by the box's fontScale. For example, size 20 with
                // fontScale 0.9 gives 18.
                charInfo.richInfo.size = charAttr.size * textInfo.fontScale;
                charInfo.richInfo.characterSpacing = ParagraphUnitConverter.CentimeterToPixel(charAttr.letterSpacing / 1000f);
                // Fill types not listed leave the character's filling as it was.
                switch (charAttr.FillInfo.type)
                {
                    case FillType.None:
                        charInfo.richInfo.textFilling.fillingType = FillingType.None;
                        break;
                    case FillType.Solid:
                        charInfo.richInfo.textFilling.fillingType = FillingType.TrueColor;
                        charInfo.richInfo.textFilling.color = charAttr.FillInfo.colorInfo.RealColor.ToUnityColor32();
                        break;
                    case FillType.Gradient:
                        {
                            charInfo.richInfo.textFilling.fillingType = FillingType.GradientColor;
                            GradientInfo gradientInfo = charAttr.FillInfo.gradientInfo;
                            PriviZo.FlyingText3D.GradientColor gradientColor = new PriviZo.FlyingText3D.GradientColor
                            {
                                aperture = new List<GradientAperture>()
                            };
                            charInfo.richInfo.textFilling.gradientColor = gradientColor;
                            // The gradient keeps the angle and copies each stop's color and
                            // position in order; with no stop list the aperture stays empty.
                            gradientColor.angle = gradientInfo.angle;
                            if (gradientInfo.gradientPropList != null)
                            {
                                for (int k = 0; k < gradientInfo.gradientPropList.Count; k++)
                                {
                                    GradientProp gradientProp = gradientInfo.gradientPropList[k];
                                    gradientColor.aperture.Add(new GradientAperture
                                    {
                                        color = gradientProp.colorInfo,
                                        position = gradientProp.position
                                    });
                                }
                            }
                            break;
                        }
                    // Texture fills need an existing image file; a missing path leaves fillingType
                    // set to Texture but attaches no texture.
                    case FillType.Texture:
                        {
                            charInfo.richInfo.textFilling.fillingType = FillingType.Texture;
                            string savePath = charAttr.FillInfo.imagePath;
                            if (!string.IsNullOrEmpty(savePath) && File.Exists(savePath))
                            {
                                float dpiX = 1;
                                float dpiY = 1;
                                try
                                {
                                    using (PImage image = PImage.FromFile(savePath))
                                    {
                                        PImage tempImage;
                                        // Vector images are rasterized at their physical size and
                                        // saved as a new file, and that file becomes the texture
                                        // path. Bitmaps are used where they are.
                                        if (!image.IsBitmap)
                                        {
                                            tempImage = image.Vector2Bitmap(image.PhysicalDimension.x.CeilingPositive(), image.PhysicalDimension.y.CeilingPositive());
                                            savePath = GetSavePath("EmtToPic", "png");
                                            tempImage.Save(savePath);
                                        }
                                        else
                                        {
                                            tempImage = image;
                                        }
                                        var tempDpi = tempImage.Dpi;
                                        dpiX = tempDpi.x;
                                        dpiY = tempDpi.y;
                                        tempImage.Dispose();
                                    }
                                }
                                catch (Exception e)
                                {
                                    LogHelper.Log(string.Format("## Uni Error ## Cls:LOItemInstanceFactory Func:ParseParagraphRichEffect PageIndex:{0} Info:{1}", PageIndex, e), LogHelper.LogType.Error);
                                    // When the image cannot be read, the DPI falls back to 72,
                                    // which makes the scale below equal to the raw scale factors.
                                    dpiX = dpiY = 72;
                                }

                                var fillingTexture = new FillingTexture();
                                charInfo.richInfo.textFilling.texture = fillingTexture;
                                fillingTexture.path = savePath;
                                // Transparency becomes alpha: a bitmapTransparency of 0.25 gives
                                // alpha 0.75.
                                fillingTexture.alpha = 1 - charAttr.FillInfo.bitmapTransparency;
                                fillingTexture.repeat = (charAttr.FillInfo.repeat == RepeatType.Repeat);
                                if (fillingTexture.repeat)
                                {
                                    // Scale is corrected for image DPI against 72. For example,
                                    // scaleX 1 on a 96-DPI image gives 0.75.
                                    fillingTexture.scale = new Vector2(charAttr.FillInfo.scaleX * 72 / dpiX, charAttr.FillInfo.scaleY * 72 / dpiY);
                                    // The y offset is negated because text-space y runs opposite
                                    // to the source offsetY.
                                    fillingTexture.offset = new Vector2(charAttr.FillInfo.offsetX, -charAttr.FillInfo.offsetY);
                                    switch (charAttr.FillInfo.align)
                                    {
                                        case PriviZo.PPTParseRender.Align.LeftTop:
                                            fillingTexture.align = PriviZo.FlyingText3D.Align.UpLeft;
                                            break;
                                        case PriviZo.PPTParseRender.Align.Top:
                                            fillingTexture.align = PriviZo.FlyingText3D.Align.Up;
                                            break;
                                        case PriviZo.PPTParseRender.Align.RightTop:
                                            fillingTexture.align = PriviZo.FlyingText3D.Align.UpRight;
                                            break;
                                        case PriviZo.PPTParseRender.Align.Left:
                                            fillingTexture.align = PriviZo.FlyingText3D.Align.Left;
                                            break;
                                        case PriviZo.PPTParseRender.Align.Center:
                                            fillingTexture.align = PriviZo.FlyingText3D.Align.Center;
                                            break;
                                        case PriviZo.PPTParseRender.Align.Right:
                                            fillingTexture.align = PriviZo.FlyingText3D.Align.Right;
                                            break;
                                        case PriviZo.PPTParseRender.Align.LeftBottom:
                                            fillingTexture.align = PriviZo.FlyingText3D.Align.LowerLeft;
                                            break;
                                        case PriviZo.PPTParseRender.Align.Bottom:
                                            fillingTexture.align = PriviZo.FlyingText3D.Align.Lower;
                                            break;
                                        case PriviZo.PPTParseRender.Align.RightBottom:
                                            fillingTexture.align = PriviZo.FlyingText3D.Align.LowerRight;
                                            break;
                                    }
                                }
                            }
                            break;
                        }
                    // Hatch fills are made into a repeating 100 by 100 texture from the hatch
                    // style and colors. If generation fails the texture has no path.
                    case FillType.Hatch:
                        {
                            charInfo.richInfo.textFilling.fillingType = PriviZo.FlyingText3D.FillingType.Texture;
                            var fillingTexture = new PriviZo.FlyingText3D.FillingTexture();
                            fillingTexture.repeat = true;
                            fillingTexture.scale = Vector2.one;
                            FillParam fillParam = new FillParam();
                            fillParam.fillType = FillType.Hatch;
                            HatchFillParam hach = new HatchFillParam();
                            hach.hatchStyle = charAttr.FillInfo.hatchStyle;
                            hach.foreColorInfo = charAttr.FillInfo.foreColorInfo.RealColor.ToPColor();
                            hach.backColorInfo = charAttr.FillInfo.backColorInfo.RealColor.ToPColor();
                            fillParam.hatchFillParam = hach;
                            using (var image = PImageAdapter.ImageFillHandler.Generate(fillParam, 100, 100))
                            {
                                if (image != null)
                                {
                                    string pngImagePath = GetSavePath("txtPic", "png");
                                    image.Save(pngImagePath, PImageFormat.Png);
                                    fillingTexture.path = pngImagePath;
                                }
                            }
                            charInfo.richInfo.textFilling.texture = fillingTexture;
                        }
                        break;
                }

                // A null backgroundColor, or the literal "transparent", gives a clear character
                // background.
                if (charAttr.backgroundColor != null && charAttr.backgroundColor != "transparent")
                {
                    charInfo.richInfo.backgroundColor = ColorTool.HexToColor(charAttr.backgroundColor);
                }
                else
                {
                    charInfo.richInfo.backgroundColor = UnityEngine.Color.clear;
                }
                // When useTowLanguage is set the Asian font name is used instead of the main one,
                // after the same suffix stripping.
                if (charAttr.font != null)
                {
                    if (charAttr.useTowLanguage) //如果为true说明需要第二字体
                        charInfo.richInfo.fontFamilyName = charAttr.asianfont.Replace("(正文)", "").Replace("(标题)", "").Trim(); //去掉后面的(正文) ／(标题)
                    else
                        charInfo.richInfo.fontFamilyName = charAttr.font.Replace("(正文)", "").Replace("(标题)", "").Trim(); //去掉后面的(正文) ／(标题)
                }
                charInfo.richInfo.depth = Text3DSetting.Depth;
                // Outline settings apply only when the character already has an outline filling
                // object; none is created here.
                if (charInfo.richInfo.outlineFilling != null)
                {
                    charInfo.richInfo.outlineFilling.color = charAttr.LineInfo.solidFillParam.solidColor;
                    // Outline expand is the line width relative to the font size. For example,
                    // width 1 at size 20 gives 0.05. A None line resets expand to 0.
                    charInfo.richInfo.outlineFilling.expand = charAttr.LineInfo.width / charAttr.size;
                    switch (charAttr.LineInfo.fillType)
                    {
                        case FillType.None:
                            charInfo.richInfo.outlineFilling.fillingType = FillingType.None;
                            charInfo.richInfo.outlineFilling.expand = 0;
                            break;
                        case FillType.Solid:
                            charInfo.richInfo.outlineFilling.fillingType = FillingType.TrueColor;
                            break;
                        case FillType.Gradient:
                            charInfo.richInfo.outlineFilling.fillingType = FillingType.GradientColor;
                            break;
                    }
                }
                charInfo.richInfo.isUnderline = charAttr.isUnderLine;
                if (charAttr.isUnderLine)
                {
                    // Only the value "bold" makes the underline bold; its type comes from
                    // ParseUnderLineType and its color is parsed from hex.
                    charInfo.richInfo.isUnderLineBold = charAttr.underLineWidth == "bold";
                    charInfo.richInfo.underLineType = ParseUnderLineType(charAttr.underLineStyle, charAttr.underLineType);
                    charInfo.richInfo.underLineColor = ColorTool.HexToColor(charAttr.underLineColor);
                }
                charInfo.richInfo.isStrike = charAttr.isStrikethrough;
                if (charAttr.isStrikethrough)
                {
                    // Any strike type other than "single" is treated as Double.
                    charInfo.richInfo.strikeLineType = charAttr.strikeLineType == "single" ? StrikeLineType.Single : StrikeLineType.Double;
                }
                charInfo.richInfo.isBold = charAttr.isBold;
                charInfo.richInfo.isItalic = charAttr.isItalic;
                charInfo.richInfo.isShadow = charAttr.isShadowed;

                // The text before the first '%' is read as a percentage. For example, "33%" gives
                // 0.33 and "-25%" gives -0.25.
                float suppositVertOffest = float.Parse(charAttr.textPosition.Split('%')[0]);
                charInfo.richInfo.supSubOffsetPercent = suppositVertOffest * 0.01f;
                // "uppercase" sets capital and "lowercase" sets smallCapital; other values leave
                // both alone.
                if (charAttr.textTransform == "uppercase")
                {
                    charInfo.capital = true;
                }
                else if (charAttr.textTransform == "lowercase")
                {
                    charInfo.smallCapital = true;
                }
            }
        }

        /// <summary>
        /// Maps an underline style string to UnderLineType; only "solid" and "wave" look at
        /// underLineType, where "double" picks the double form. Unknown styles give None.
        /// </summary>
        private UnderLineType ParseUnderLineType(string underLineStyle, string underLineType)
        {
            UnderLineType result = UnderLineType.None;
            string text = underLineStyle;
            switch (text)
            {
                case "none":
                    result = UnderLineType.None;
                    break;
                case "solid":
                    if (underLineType == "double")
                    {
                        result = UnderLineType.DoubleSolid;
                    }
                    else
                    {
                        result = UnderLineType.Solid;
                    }
                    break;
                case "dash":
                    result = UnderLineType.Dash;
                    break;
                case "dot-dash":
                    result = UnderLineType.DotDash;
                    break;
                case "dot-dot-dash":
                    result = UnderLineType.DotDotDash;
                    break;
                case "dotted":
                    result = UnderLineType.Dotted;
                    break;
                case "long-dash":
                    result = UnderLineType.LongDash;
                    break;
                case "wave":
                    if (underLineType == "double")
                    {
                        result = UnderLineType.DoubleWave;
                    }
                    else
                    {
                        result = UnderLineType.Wave;
                    }
                    break;
                default:
                    result = UnderLineType.None;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Creates one Paragraph per parsed paragraph, filled with that paragraph's characters, and
        /// sets justification, indents, margins and line spacing. Numbering is added at the end by
        /// ParseTextNumber.
        /// </summary>
        private List<Paragraph> ParseParagraph(TextStandardInfo textInfo, string text)
        {
            List<Paragraph> list = new List<Paragraph>();
            List<TextParagraphInfo> textParagraphInfoList = textInfo.textParagraphInfoList;
            for (int i = 0; i < textParagraphInfoList.Count; i++)
            {
                Paragraph paragraph = new Paragraph();
                TextParagraphInfo textParagraphInfo = textParagraphInfoList[i];
                // endIndex is included here, unlike the run ranges in ParseParagraphRichEffect,
                // and the loop stops at the end of the text. For example, start 0 and end 4 over
                // "Hi" adds only 'H' and 'i'.
                for (int j = textParagraphInfo.startIndex; j <= textParagraphInfo.endIndex; j++)
                {
                    if (j >= text.Length)
                    {
                        break;
                    }
                    CharInfo charInfo = new CharInfo
                    {
                        charStr = text[j]
                    };
                    paragraph.InsertCharInfo(charInfo, paragraph.charCount);
                    paragraph.isCtrlCHSHeadAndTail = textParagraphInfo.isCtrlCHSHeadAndTail;
                }
                paragraph.startIndex = textParagraphInfo.startIndex;
                paragraph.endIndex = textParagraphInfo.endIndex;
                paragraph.animationId = textParagraphInfo.xmlId;
                // Unknown adjust values center the paragraph rather than left-aligning it.
                switch (textParagraphInfo.adjust)
                {
                    case "none":
                    case "start":
                        paragraph.justify = Justify.Left;
                        break;
                    case "center":
                        paragraph.justify = Justify.Center;
                        break;
                    case "end":
                        paragraph.justify = Justify.Right;
                        break;
                    case "justify":
                        paragraph.justify = Justify.Block;
                        break;
                    case "distribute":
                        paragraph.justify = Justify.Stretch;
                        break;
                    default:
                        paragraph.justify = Justify.Center;
                        break;
                }
                float specialValue = 0f;
                // A positive indent gives a hanging indent and a negative one a first-line indent,
                // both stored as a magnitude rounded to two decimals. For example, -1.236 gives
                // FirstLineIndent 1.24.
                if (textParagraphInfo.textIndent > 0f)
                {
                    paragraph.paragraphExtend.specialFormatType = SpecialFormat.HangingIndent;
                    specialValue = Clamp(textParagraphInfo.textIndent, 2);
                }
                else if (textParagraphInfo.textIndent < 0f)
                {
                    paragraph.paragraphExtend.specialFormatType = SpecialFormat.FirstLineIndent;
                    specialValue = Clamp(-textParagraphInfo.textIndent, 2);
                }
                else
                {
                    paragraph.paragraphExtend.specialFormatType = SpecialFormat.None;
                }
                paragraph.paragraphExtend.measurementsValue = specialValue;
                float leftIndent = Clamp(textParagraphInfo.marginLeft, 2);
                paragraph.paddingLeft = leftIndent;
                // Any left margin also sets a list level: the margin in centimeters divided by
                // 1.27 and rounded. For example, 2.54 cm gives level 2. ParseTextNumber later
                // replaces this for numbered paragraphs.
                if (textParagraphInfo.marginLeft > 0)
                {
                    TextNumber t = new TextNumber
                    {
                        ListLevel = Convert.ToInt32(ParagraphUnitConverter.PixelToCentimeter(textParagraphInfo.marginLeft) / 1.27f)
                    };
                    paragraph.textNumberInfo = t;
                }

                // Spacing before and after is written both to the paragraph and to its
                // paragraphExtend, so both hold the same values.
                float marginTopPixel = textParagraphInfo.marginTop;
                paragraph.beforeParagraphLineSpacing = marginTopPixel;
                paragraph.paragraphExtend.beforeParagraphLineSpacing = marginTopPixel;
                float marginBottomPixel = textParagraphInfo.marginBottom;
                paragraph.afterParagraphLineSpacing = marginBottomPixel;
                paragraph.paragraphExtend.afterParagraphLineSpacing = marginBottomPixel;
                // A fixed line height is converted from centimeters to pixels; otherwise the value
                // is kept as a ratio.
                if (textParagraphInfo.lineHeightIsFixedValue)
                {
                    paragraph.paragraphExtend.lineSpacingFormat = LineSpacingFormat.FixedValue;
                    paragraph.lineSpacing = ParagraphUnitConverter.CentimeterToPixel(textParagraphInfo.lineHeight);
                }
                else
                {
                    // The ratio format is chosen from paragraphExtend.lineSpacing, compared
                    // approximately with 1, 1.5, 2, 2.5 and 3. Any other value gives Ratio_Mulit.
                    paragraph.lineSpacing = textParagraphInfo.lineHeight;
                    if (Mathf.Approximately(paragraph.paragraphExtend.lineSpacing, 1f))
                    {
                        paragraph.paragraphExtend.lineSpacingFormat = LineSpacingFormat.Ratio_1_0;
                    }
                    else if (Mathf.Approximately(paragraph.paragraphExtend.lineSpacing, 1.5f))
                    {
                        paragraph.paragraphExtend.lineSpacingFormat = LineSpacingFormat.Ratio_1_5;
                    }
                    else if (Mathf.Approximately(paragraph.paragraphExtend.lineSpacing, 2f))
                    {
                        paragraph.paragraphExtend.lineSpacingFormat = LineSpacingFormat.Ratio_2_0;
                    }
                    else if (Mathf.Approximately(paragraph.paragraphExtend.lineSpacing, 2.5f))
                    {
                        paragraph.paragraphExtend.lineSpacingFormat = LineSpacingFormat.Ratio_2_5;
                    }
                    else if (Mathf.Approximately(paragraph.paragraphExtend.lineSpacing, 3f))
                    {
                        paragraph.paragraphExtend.lineSpacingFormat = LineSpacingFormat.Ratio_3_0;
                    }
                    else
                    {
                        paragraph.paragraphExtend.lineSpacingFormat = LineSpacingFormat.Ratio_Mulit;
                    }
                }
                list.Add(paragraph);
            }
            ParseTextNumber(textInfo, list);
            return list;
        }

        /// <summary>
        /// Gives numbers to numbered paragraphs using one counter per list level. Counters reset
        /// when the number type changes, and deeper levels restart when the list steps into them.
        /// Paragraphs without numbering are skipped and do not change the previous type or level.
        /// </summary>
        private void ParseTextNumber(TextStandardInfo textInfo, List<Paragraph> paragraphInfo)
        {
            if (textInfo.textParagraphInfoList != null && textInfo.textParagraphInfoList.Count > 0)
            {
                Dictionary<int, int> levelCounters = new Dictionary<int, int>();
                int previousListLevel = 0;
                TextNumberType previousNumberType = TextNumberType.None;
                for (int i = 0; i < textInfo.textParagraphInfoList.Count; i++)
                {
                    TextNumberInfo numberingInfo = textInfo.textParagraphInfoList[i].numberingInfo;
                    if (numberingInfo != null && !string.IsNullOrEmpty(numberingInfo.numberType))
                    {
                        TextNumberType currentNumberType = TextNumberType.None;
                        char symbolChar = '\0';
                        // Several source names map to the same type; for example,
                        // "NormalNumberNoDot" and "ParenthesesNumber" both become NormalNumber.
                        switch (numberingInfo.numberType)
                        {
                            case "ea1JpnChsDbPeriod":
                                currentNumberType = TextNumberType.ChineseNumerals;
                                break;
                            case "Lowercase":
                                currentNumberType = TextNumberType.Lowercase;
                                break;
                            case "Capital":
                                currentNumberType = TextNumberType.Capital;
                                break;
                            case "RomanNumeral":
                                currentNumberType = TextNumberType.RomanNumeral;
                                break;
                            case "CircleNumber":
                                currentNumberType = TextNumberType.CircleNumber;
                                break;
                            case "LowercaseRightParenthesis":
                                currentNumberType = TextNumberType.LowercaseRightParenthesis;
                                break;
                            case "NormalNumber":
                                currentNumberType = TextNumberType.NormalNumber;
                                break;
                            case "ChineseNumerals":
                                currentNumberType = TextNumberType.ChineseNumerals;
                                break;
                            case "ChineseNumeralsNoDot":
                                currentNumberType = TextNumberType.ChineseNumerals;
                                break;
                            case "NormalNumberNoDot":
                                currentNumberType = TextNumberType.NormalNumber;
                                break;
                            case "ParenthesesNumber":
                                currentNumberType = TextNumberType.NormalNumber;
                                break;
                            case "CapitalParenthesis":
                                currentNumberType = TextNumberType.Capital;
                                break;
                            // Any unrecognized name is taken as a bullet symbol, and its first
                            // character is used as the symbol.
                            default:
                                {
                                    currentNumberType = TextNumberType.Symbol;
                                    string numberType = numberingInfo.numberType;
                                    if (numberType != null && numberType.Length > 0)
                                    {
                                        symbolChar = numberType[0];
                                    }
                                    break;
                                }
                        }
                        // A new type clears every counter and starts this level at 1, so two lists
                        // of different types next to each other each start from 1.
                        if (currentNumberType != previousNumberType)
                        {
                            levelCounters.Clear();
                            if (!levelCounters.ContainsKey(numberingInfo.listLevel))
                            {
                                levelCounters.Add(numberingInfo.listLevel, 1);
                            }
                        }
                        else if (previousListLevel >= numberingInfo.listLevel)
                        {
                            // Same type at the same or a shallower level: the level's counter goes
                            // up, or starts at 1. For example, levels 0, 0, 1, 0 of one type are
                            // numbered 1, 2, 1, 3.
                            if (!levelCounters.ContainsKey(numberingInfo.listLevel))
                            {
                                levelCounters.Add(numberingInfo.listLevel, 1);
                            }
                            else
                            {
                                levelCounters[numberingInfo.listLevel]++;
                            }
                        }
                        else
                        {
                            // Stepping deeper resets every counter at or below the new level to 0
                            // before incrementing, so returning to level 1 after level 0 starts
                            // again at 1.
                            List<int> list = new List<int>(levelCounters.Keys);
                            for (int j = 0; j < levelCounters.Count; j++)
                            {
                                if (list[j] >= numberingInfo.listLevel)
                                {
                                    levelCounters[list[j]] = 0;
                                }
                            }
                            if (!levelCounters.ContainsKey(numberingInfo.listLevel))
                            {
                                levelCounters.Add(numberingInfo.listLevel, 1);
                            }
                            else
                            {
                                levelCounters[numberingInfo.listLevel]++;
                            }
                        }
                        TextNumber textNumber = new TextNumber();
                        textNumber.NumberType = currentNumberType;
                        textNumber.SymbolChar = symbolChar;
                        textNumber.FontName = numberingInfo.fontFamily;
                        // Number is the counter for this paragraph's level after the update above,
                        // before StartValue is taken into account.
                        textNumber.Number = levelCounters[numberingInfo.listLevel];
                        textNumber.ListLevel = numberingInfo.listLevel;
                        textNumber.MinLabelWidth = numberingInfo.minLabelWidth;
                        if (numberingInfo.color != null)
                        {
                            textNumber.Color = ColorTool.HexToColor(numberingInfo.color);
                        }
                        else
                        {
                            textNumber.Color = UnityEngine.Color.black;
                        }
                        // A null font size means a relative height of 1; otherwise the percentage
                        // string is converted by HexToFontSize.
                        if (numberingInfo.fontSize != null)
                        {
                            textNumber.NumberHeight = HexToFontSize(numberingInfo.fontSize);
                        }
                        else
                        {
                            textNumber.NumberHeight = 1;
                        }
                        // A start value of 0 is treated as 1.
                        textNumber.StartValue = numberingInfo.startValue == 0 ? 1 : numberingInfo.startValue;
                        paragraphInfo[i].textNumberInfo = textNumber;
                        paragraphInfo[i].paragraphExtend.numberType = textNumber.NumberType;
                        // The numbering left margin is rounded to a whole number and added to the
                        // indent that ParseParagraph already set.
                        paragraphInfo[i].paddingLeft += Convert.ToInt32(numberingInfo.nLeftMargin);
                        previousNumberType = currentNumberType;
                        previousListLevel = numberingInfo.listLevel;
                    }
                }
                // Runs once after all paragraphs have numbering info, so the helper sees the whole
                // list at once.
                ParagraphHelper.UpdateTextNumber(paragraphInfo);
            }
        }

        /// <summary>
        /// Rounds to index decimal places, halves away from zero, going through decimal. For
        /// example, 2.345 gives 2.35 and -2.345 gives -2.35.
        /// </summary>
        private float Clamp(float num, int index)
        {
            return (float)Math.Round((decimal)num, index, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Drops the last character, usually the percent sign, and scales by 0.01. For example,
        /// "150%" gives 1.5 and "80%" gives 0.8.
        /// </summary>
        private float HexToFontSize(string fontSize)
        {
            return float.Parse(fontSize.Substring(0, fontSize.Length - 1)) * 0.01f;
        }

        /// <summary>
        /// Replaces the SVG path with a closed square over the unit viewbox, so the item is drawn
        /// as a plain rectangle of its own fill and outline.
        /// </summary>
        private void GenerateRectangleSvger(ISvger svger)
        {
            if (svger != null)
            {
                SvgInfo svgInfo = svger.SvgInfo;
                svgInfo.svgPath = "M 0 0 L 1 0 1 1 0 1 Z N";
                svgInfo.viewbox = Vector2.one;
                svger.SvgInfo = svgInfo;
            }
        }

        /// <summary>
        /// Draws a shape to a cached PNG and reports it as an image instance, after any shadow
        /// instance. Shapes below 1 in both dimensions, invalid geometry and failed drawing only
        /// report one completed render to the progress manager, with no callback.
        /// </summary>
        private void DrawSvgImage(LOSlideShapeData shapeData, Action<BaseInstance> callback)
        {
            // Both width and height must be below 1 to skip; a 0.5 by 200 line is still drawn.
            if ((shapeData.rect.width < 1 && shapeData.rect.height < 1))
            {
                RenderProgressMgr.RenderComplete(_pageId, 1);
            }
            else
            {
                ItemImageComp item = new ItemImageComp(new ItemDataImage());
                item.ignoreOutOfSize = true;
                ParseCommonInfo(item, shapeData);
                ParseHyperlink(item, shapeData);
                // The fill data is prepared in place before drawing: mirror info is applied to the
                // fill, the fill image is clipped, and color effects are applied. Each step may
                // point FillInfo at a new temporary file.
                ConvertMirrorInfo(shapeData);
                ClipFillImage(shapeData);
                AddEffect(shapeData);

                // A heart shape with no outline gets a solid 0.75-wide line built from
                // RGBColor(1,1,1,0) before drawing.
                if (shapeData.shapeType == "ooxml-heart"
                    && shapeData.LineInfo.fillType == FillType.None)
                {
                    Debug.LogError("ooxml-heart");
                    shapeData.LineInfo = new LineInfo
                    {
                        fillType = FillType.Solid,
                        solidFillParam = new SolidFillParam
                        {
                            solidColor = new RGBColor(1, 1, 1, 0).ToPColor()
                        },
                        width = 0.75f,
                    };
                }

                IDrawable drawShape = null;
                // Line data uses the line-specific drawer; every other shape is drawn against the
                // page data.
                if (shapeData is LOSlideLineData)
                {
                    drawShape = SvgDrawer.GetDrawShape(shapeData as LOSlideLineData);
                }
                else
                {
                    drawShape = SvgDrawer.GetDrawShape(shapeData, PageData);
                }

                if (!drawShape.IsValid)
                {
                    RenderProgressMgr.RenderComplete(_pageId, 1);
                }
                else
                {

                    // The drawable's string form is the cache key, with the same
                    // intern-and-recheck locking as backgrounds, so equal shapes on many pages are
                    // drawn once.
                    var fileKey = drawShape.ToString();
                    LOImageFileCache cache;
                    if (!ImageFileCacheManager.TryGetCache(fileKey, out cache))
                    {
                        string interned = String.Intern(fileKey);
                        System.Threading.Monitor.Enter(interned);//确保相同参数同一时刻只处理一份
                        try
                        {
                            if (!ImageFileCacheManager.TryGetCache(fileKey, out cache))
                            {
                                string savePath = GetSavePath("ShapePic");
                                using (var image = drawShape.Draw())
                                {
                                    if (image != null)
                                    {
                                        image.Save(savePath, PImageFormat.Png);
                                        // Cached sizes are at least 1 pixel on each side, so a
                                        // drawing 0 pixels wide is stored as 1.
                                        cache = new LOImageFileCache(savePath, Math.Max(image.Width, 1), Math.Max(image.Height, 1));
                                    }
                                    else
                                    {
                                        LogHelper.LogError("形状生成失败:" + fileKey);
                                        RenderProgressMgr.RenderComplete(_pageId, 1);
                                        // Returning inside the try still runs the finally block,
                                        // so the key's lock is released even when drawing fails.
                                        return;
                                    }
                                }
                                ImageFileCacheManager.Cache(fileKey, cache);
                            }
                        }
                        finally
                        {
                            Monitor.Exit(interned);
                        }
                    }
                    // The instance takes the pixel size of the drawn image, replacing the
                    // rectangle size set by ParseCommonInfo.
                    item.Data.Width = cache.Width;
                    item.Data.Height = cache.Height;

                    //当开启3d效果后形状周定义的路径会不正确所以这样处理
                    if (shapeData.FillInfo.dontRotateWithShape)
                    {
                        item.Data.LocalRotation = Vector3.zero;
                    }

                    // Mirroring here multiplies the existing scale by -1 per flag, with the same
                    // result as ParseMirror.
                    item.Data.LocalScale = Vector3.Scale(item.Data.LocalScale, new Vector3(shapeData.MirrorInfo.horizontal ? -1 : 1, shapeData.MirrorInfo.vertical ? -1 : 1, 1));

                    item.itemDataImage.ImageTransparency = shapeData.FillInfo.colorInfo.Transparency;
                    // Called before the shape's own callback, so the shadow instance, when there
                    // is one, is reported first.
                    CreateImageShadowItem(shapeData, cache.FilePath, callback);
                    if (shapeData.ImageEffectInfo.hasImageEffect())
                    {
                        UnsupportedMgr.AddOtherUnsupportedElementDic(shapeData, new List<BaseInstance> { item });
                    }

                    GenerateItemPath(cache.FilePath, item, callback);
                }
            }
        }

        /// <summary>
        /// Copies the shape's mirror flags onto a linear gradient fill. For a non-repeating texture
        /// on a graphic object shape it swaps left with right offsets for a horizontal mirror and
        /// top with bottom for a vertical one. The result is written back to the shape.
        /// </summary>
        private void ConvertMirrorInfo(LOSlideShapeData lOSlideShapeData)
        {
            FillInfo fillInfo = lOSlideShapeData.FillInfo;
            if (fillInfo.type == FillType.Gradient && fillInfo.gradientInfo.gradient == GradientType.Linear)
            {
                fillInfo.mirrorInfo = lOSlideShapeData.MirrorInfo;
            }
            else if (fillInfo.type == FillType.Texture && fillInfo.repeat == RepeatType.None
                && lOSlideShapeData.OrigionService == "com.sun.star.drawing.GraphicObjectShape")
            {
                if (lOSlideShapeData.MirrorInfo.horizontal)
                {
                    fillInfo.offsetLeft = lOSlideShapeData.FillInfo.offsetRight;
                    fillInfo.offsetRight = lOSlideShapeData.FillInfo.offsetLeft;
                }
                if (lOSlideShapeData.MirrorInfo.vertical)
                {
                    fillInfo.offsetTop = lOSlideShapeData.FillInfo.offsetBottom;
                    fillInfo.offsetBottom = lOSlideShapeData.FillInfo.offsetTop;
                }
            }
            lOSlideShapeData.FillInfo = fillInfo;
        }


        /// <summary>
        /// When the shape has a valid clip shape and a fill image, clips that image and points the
        /// fill at the clipped copy. WMF and EMF sources are rasterized to the rectangle size
        /// first.
        /// </summary>
        private void ClipFillImage(LOSlideShapeData lOSlideShapeData)
        {
            ClipInfo clipInfo = lOSlideShapeData.ClipInfo;
            if (clipInfo.clipShape.IsValid)
            {
                FillInfo fillInfo = lOSlideShapeData.FillInfo;
                if (!string.IsNullOrEmpty(fillInfo.imagePath))
                {
                    using (PImage pimage = PImage.FromFile(fillInfo.imagePath))
                    {
                        PImageFormat imageFormat = (PImageFormat)_3DPPT_IMAGE.ImageInfoReader.GetImageFormat(fillInfo.imagePath);
                        PImage image = null;
                        if (imageFormat == PImageFormat.Wmf || imageFormat == PImageFormat.Emf)
                        {
                            image = PriviZo.PPTParseRender.PImageAdapter.ImageFormatHandler.Vector2Bitmap(pimage, lOSlideShapeData.rect.width.CeilingPositive(), lOSlideShapeData.rect.height.CeilingPositive());
                        }
                        else
                        {
                            image = pimage;
                        }
                        image = LOImageEditHandler.ClipImage(lOSlideShapeData.ClipInfo.clipShape, image, imageFormat);
                        string savePath = GetSavePath("LOShapeClipPic", "png");
                        // GIF results are saved with the default encoder, so they keep their
                        // format under a .png name; everything else is written as PNG.
                        if (imageFormat != PImageFormat.Gif)
                        {
                            image.Save(savePath, PImageFormat.Png);
                        }
                        else
                        {
                            image.Save(savePath);
                        }
                        image.Dispose();
                        fillInfo.imagePath = savePath;
                    }
                    lOSlideShapeData.FillInfo = fillInfo;
                }
            }
        }

        /// <summary>
        /// For texture fills with an image, applies the shape's color mode, contrast and luminance
        /// and points the fill at the edited copy. Non-GIF images keep their source format although
        /// the file name ends in .png.
        /// </summary>
        private void AddEffect(LOSlideShapeData lOSlideShapeData)
        {
            FillInfo fillInfo = lOSlideShapeData.FillInfo;
            if (!string.IsNullOrEmpty(fillInfo.imagePath) && fillInfo.type == FillType.Texture)
            {
                using (PImage image = PImage.FromFile(fillInfo.imagePath))
                {
                    PImageFormat imageFormat = (PImageFormat)_3DPPT_IMAGE.ImageInfoReader.GetImageFormat(fillInfo.imagePath);
                    PImageEffect effectInfo = new PImageEffect
                    {
                        imageColorMode = lOSlideShapeData.colorMode,
                        contrast = lOSlideShapeData.contrast,
                        luminance = lOSlideShapeData.luminance,
                    };
                    PImageAdapter.ImageColorEditor.AddEffect(image, effectInfo);
                    string savePath = GetSavePath("LOShapeEffectPic", "png");
                    if (imageFormat != PImageFormat.Gif)
                    {
                        image.Save(savePath, imageFormat);
                    }
                    else
                    {
                        image.Save(savePath);
                    }
                    fillInfo.imagePath = savePath;
                }
                lOSlideShapeData.FillInfo = fillInfo;
            }
        }

        /// <summary>
        /// Requests an asynchronous PNG rendering of the item's binary data at twice its size. The
        /// callback travels with the request and is not called here. Items without binary data are
        /// logged and get no callback.
        /// </summary>
        private void AsyncDrawSvmImage(LOSlideItemData slideItem, ItemImageComp itemImage, SvmRenderHelper.SvmRenderParamBase.SrcObjectType objType, Action<BaseInstance> callback)
        {
            try
            {
                if (slideItem is IBinaryInfo)
                {
                    var binarySlide = slideItem as IBinaryInfo;
                    string savePath = GetSavePath("SvmPic", "png");

                    SvmRenderHelper.SvmRenderPngParam param = new SvmRenderHelper.SvmRenderPngParam
                    {
                        fileId = _fileId,
                        binaryData = binarySlide.BinaryData,
                        savePath = savePath,
                        pageId = _pageId,
                        item = itemImage,
                        xmlId = slideItem.xmlId,
                        width = slideItem.rect.width,
                        height = slideItem.rect.height,
                        zoom_rate = 2f,
                        srcObjectType = objType,
                        slideitem = slideItem,
                        callback = callback,
                    };

                    SvmRenderHelper.AsyncRequest_PNG(param);
                    // The item is registered as not fully supported as soon as the request is
                    // sent, before any rendering result exists.
                    UnsupportedMgr.AddOtherUnsupportedElementDic(slideItem, new List<BaseInstance> { itemImage });
                }
                else
                {
                    LogHelper.Log(string.Format("slideItem is not IBinaryInfo,ItemType:{0}", slideItem.GetType()), LogHelper.LogType.Error);
                }
            }
            catch (Exception e)
            {
                LogHelper.Log(string.Format("## Uni Error ## Cls:LOItemInstanceFactory Func:AsyncDrawSvmImage PageIndex:{0} Info:{1}", PageIndex, e), LogHelper.LogType.Error);
            }
        }

        /// <summary>
        /// Draws an item as an image: shapes go to DrawSvgImage, tables, charts and formulas to PNG
        /// rendering, and other items with binary data to DrawOleObject. Items matching none of
        /// these produce no callback.
        /// </summary>
        private void RenderByImage(LOSlideItemData slideItem, Action<BaseInstance> callback)
        {
            if (slideItem == null)
            {
                return;
            }
            if (slideItem is LOSlideShapeData)
            {
                var slide = slideItem as LOSlideShapeData;
                DrawSvgImage(slide, callback);
            }
            else
            {
                ItemImageComp item = new ItemImageComp(new ItemDataImage());
                item.ignoreOutOfSize = true;
                ParseCommonInfo(item, slideItem);
                ParseHyperlink(item, slideItem);
                if (slideItem is LOSlideTableData)
                {
                    AsyncDrawSvmImage(slideItem, item, SvmRenderHelper.SvmRenderParamBase.SrcObjectType.Table, callback);
                }
                else if (slideItem is LOSlideChartData)
                {
                    AsyncDrawSvmImage(slideItem, item, SvmRenderHelper.SvmRenderParamBase.SrcObjectType.Chart, callback);
                }
                else if (slideItem is LOSlideFormulaData)
                {
                    AsyncDrawSvmImage(slideItem, item, SvmRenderHelper.SvmRenderParamBase.SrcObjectType.Formula, callback);
                }
                else if (slideItem is IBinaryInfo)
                {
                    DrawOleObject(slideItem, item, callback);
                } 
            }
        }

        /// <summary>
        /// Requests an asynchronous SVG rendering for a table, chart or formula and wraps the
        /// result in the matching component type. Other types create no item and send no request.
        /// </summary>
        private void RenderBySVG<T>(T slideItem, Action<BaseInstance> callback) where T : LOSlideItemData, IBinaryInfo
        {
            if (slideItem == null)
            {
                return;
            }
            BaseInstance createItem = null;
            // Table is only the starting value; each branch below sets the type together with its
            // item.
            SvmRenderHelper.SvmRenderParamBase.SrcObjectType type = SvmRenderHelper.SvmRenderParamBase.SrcObjectType.Table;
            if (slideItem is LOSlideTableData)
            {
                createItem = new ItemFormComp(new ItemDataForm());
                type = SvmRenderHelper.SvmRenderParamBase.SrcObjectType.Table;
            }
            else if (slideItem is LOSlideChartData)
            {
                createItem = new ItemChart(new ItemDataChart());
                type = SvmRenderHelper.SvmRenderParamBase.SrcObjectType.Chart;
            }
            else if (slideItem is LOSlideFormulaData)
            {
                createItem = new ItemMathComp(new ItemDataMath());
                type = SvmRenderHelper.SvmRenderParamBase.SrcObjectType.Formula;
            }

            if (createItem != null)
            {
                ParseCommonInfo(createItem, slideItem);
                ParseHyperlink(createItem, slideItem);
                try
                {
                    // The request writes to a new .svg path under SaveDir; failures while sending
                    // are logged and give no callback.
                    string savePath = GetSavePath("SvgPic", "svg");
                    SvmRenderHelper.SvmRenderSvgParam param = new SvmRenderHelper.SvmRenderSvgParam
                    {
                        fileId = _fileId,
                        binaryData = slideItem.BinaryData,
                        savePath = savePath,
                        pageId = _pageId,
                        item = createItem,
                        xmlId = slideItem.xmlId,
                        width = slideItem.rect.width,
                        height = slideItem.rect.height,
                        srcObjectType = type,
                        slideitem = slideItem,
                        callback = callback,
                    };
                    SvmRenderHelper.AsyncRequest_SVG(param);
                    UnsupportedMgr.AddOtherUnsupportedElementDic(slideItem, new List<BaseInstance> { createItem });
                }
                catch (Exception e)
                {
                    LogHelper.Log(string.Format("## Uni Error ## Cls:LOItemInstanceFactory Func:RenderBySVG PageIndex:{0} Info:{1}", PageIndex, e), LogHelper.LogType.Error);
                }
            }
        }

        #region 绘制OLE对象

        /// <summary>
        /// Turns an item's binary data into an image file and reports it through GenerateItemPath,
        /// registering the item as not fully supported. Decoding failures are logged and return
        /// without a callback.
        /// </summary>
        private void DrawOleObject(LOSlideItemData slideItem, ItemImageComp itemImage, Action<BaseInstance> callback)
        {
            if (slideItem == null || itemImage == null)
            {
                return;
            }

            if (slideItem is IBinaryInfo)
            {
                var oleData = slideItem as IBinaryInfo;
                string savePath = GetSavePath("OlePic", "png");
                // Empty binary data still yields a result: a cleared image is saved at the path,
                // the error is logged, and the callback still runs.
                if (string.IsNullOrEmpty(oleData.BinaryData))
                {
                    using (var bitmap = PImage.Clear)
                    {
                        bitmap.Save(savePath);
                    }
                    LogHelper.Log(string.Format("## Uni Error ## Cls:LOItemInstanceFactory Func:DrawOleObject PageIndex:{0} Info:{1}", PageIndex, "BinaryData is null"), LogHelper.LogType.Error);
                }
                else
                {
                    try
                    {
                        byte[] data = Convert.FromBase64String(oleData.BinaryData);
                        string str = Encoding.ASCII.GetString(data);
                        // Data starting with this literal is sent to asynchronous PNG rendering as
                        // a chart and returns at once; the callback then comes from that request.
                        if ("vclmtf".Equals(str.Substring(0, 6), StringComparison.OrdinalIgnoreCase))
                        {
                            UnsupportedMgr.AddOtherUnsupportedElementDic(slideItem, new List<BaseInstance> { itemImage });
                            AsyncDrawSvmImage(slideItem, itemImage, SvmRenderHelper.SvmRenderParamBase.SrcObjectType.Chart, callback);
                            return;
                        }

                        // These checks read fixed character offsets of the ASCII-decoded bytes.
                        // Data shorter than an offset makes Substring throw, and the catch below
                        // logs it and returns without a callback.
                        if ("mathtype".Equals(str.Substring(124, 8), StringComparison.OrdinalIgnoreCase))
                        {
                            using (var bmp = PImage.FromBuffer(data))
                            {
                                // Vector data is rasterized at twice the rectangle size scaled by
                                // the image DPI ratio.
                                float _width = slideItem.rect.width * UnitConverter.ImageDpiRatio * 2;
                                float _height = slideItem.rect.height * UnitConverter.ImageDpiRatio * 2;
                                var newBmp = PImageAdapter.ImageFormatHandler.Vector2Bitmap(bmp, _width.CeilingPositive(), _height.CeilingPositive());
                                if (newBmp != null)
                                {
                                    savePath = GetSavePath("LOMathTypePic", "png");
                                    newBmp.Save(savePath);
                                    newBmp.Dispose();
                                }
                            }
                        }

                        if ("emf".Equals(str.Substring(41, 3), StringComparison.OrdinalIgnoreCase))
                        {
                            using (var bmp = PImage.FromBuffer(data))
                            {
                                float _width = slideItem.rect.width * UnitConverter.ImageDpiRatio * 2;
                                float _height = slideItem.rect.height * UnitConverter.ImageDpiRatio * 2;
                                var newBmp = PImageAdapter.ImageFormatHandler.Vector2Bitmap(bmp, _width.CeilingPositive(), _height.CeilingPositive());
                                if (newBmp != null)
                                {
                                    newBmp.Save(savePath, PImageFormat.Png);
                                    newBmp.Dispose();
                                }
                            }
                        }
                        else
                        {
                            using (PImage image = PImage.FromBuffer(data))
                            {
                                image.Save(savePath, PImageFormat.Png);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        LogHelper.Log(string.Format("## Uni Error ## Cls:LOItemInstanceFactory Func:DrawOleObject PageIndex:{0} Info:{1}", PageIndex, e), LogHelper.LogType.Error);
                        // Returning here skips GenerateItemPath, so a failed decode produces no
                        // instance.
                        return;
                    }
                }

                // The wrapper registers the reported instance as not fully supported before
                // passing it on.
                GenerateItemPath(savePath, itemImage, (item) =>
                {
                    UnsupportedMgr.AddOtherUnsupportedElementDic(slideItem, new List<BaseInstance> { item });
                    if (callback != null)
                    {
                        callback(item);
                    }
                });
            }

        }

        /// <summary>
        /// Stores the file path on the instance's data and calls back at once, on the caller's
        /// thread.
        /// </summary>
        private void GenerateItemPath(string savePath, BaseInstance baseInstance, Action<BaseInstance> callback)
        {
            baseInstance.Data.AbsolutePath = savePath;
            if(callback!=null)
            callback(baseInstance);
        }
        #endregion

        #region 获取缓存储存路径

        /// <summary>
        /// Returns a new unique file path in SaveDir, creating the folder on first use. The lock
        /// with a second existence check keeps parallel callers from racing to create it.
        /// </summary>
        private string GetSavePath(string key, string extension = "png")
        {
            if (!Directory.Exists(SaveDir))
            {
                lock (AsyncLocker)
                {
                    if (!Directory.Exists(SaveDir))
                    {
                        Directory.CreateDirectory(SaveDir);
                    }
                }
            }
            // The name is key_GUID.extension, so repeated calls never collide. For example,
            // "ShapePic" gives something like ShapePic_<guid>.png.
            return SaveDir + "\\" + key + "_" + Guid.NewGuid() + "." + extension;
        }

        #endregion

        #region 图片裁剪

        /// <summary>
        /// Narrows a shape rectangle to its text area. The area's fractional offset is scaled by
        /// the rectangle, rotated by the negated shape rotation and added to the corner, and width
        /// and height become the fractional sizes.
        /// </summary>
        private void ApplyTextArea(Rect textArea, float rotation, ref SlideRect rect)
        {
            var xPercent = textArea.x;
            var yPercent = textArea.y;
            var wPercent = textArea.width;
            var hPercent = textArea.height;
            // Example: a 200 by 100 rectangle at (0,0) with area (0.1, 0.2, 0.8, 0.6) and rotation
            // 0 becomes (20, 20) with size 160 by 60.
            var segX = xPercent * rect.width; //*体块内边距
            var segY = yPercent * rect.height;//*体块内边距
            var segWidth = wPercent * rect.width;//*体块内文本宽度
            var segHeight = hPercent * rect.height;//*体块内文本高度
            rotation *= -1;
            rotation = CorrectRot(rotation); //*防止超过360度
            rotation *= Mathf.Deg2Rad;//* 角度换算成弧度制
            // With rotation 90 the angle becomes -90, then 270, so cos is 0 and sin is -1, and the
            // same area moves the corner to (20, -20).
            rect.x += segX * Mathf.Cos(rotation) - segY * Mathf.Sin(rotation);//*中心点x轴之间旋转与缩放之间的转换
            rect.y += segX * Mathf.Sin(rotation) + segY * Mathf.Cos(rotation);//*中心点y轴之间旋转与缩放之间的转换
            rect.width = segWidth;
            rect.height = segHeight;
        }

        /// <summary>
        /// Brings an angle into the range 0 to 360. For example, -90 gives 270 and 450 gives 90.
        /// </summary>
        private float CorrectRot(float rot)
        {
            rot = rot % 360;
            rot = rot >= 0 ? rot : rot + 360;
            return rot;
        }
        #endregion

        #region 自定义Hyperlink

        /// <summary>
        /// Builds hyperlink data from action and target strings. The checks run in order: file or
        /// presentation open, numbered-slide prefix, target-only jumps, slide files and URLs,
        /// show-jump actions, then slide-jump actions. Anything else returns null.
        /// </summary>
        private IHyperlinkData AdapterHyperlinkData(HyperlinkInfo hyperlinkInfo)
        {

            IHyperlinkData hyperlinkData = null;
            
             if (hyperlinkInfo.action == "ppaction://hlinkfile" && !String.IsNullOrEmpty(hyperlinkInfo.target)
               ||
               !String.IsNullOrEmpty(hyperlinkInfo.action) && hyperlinkInfo.action.StartsWith(
                   "ppaction://hlinkpres") && !String.IsNullOrEmpty(hyperlinkInfo.target)
               )
            {
                if (hyperlinkInfo.target.StartsWith("file:///"))
                {
                    hyperlinkData = new HyperlinkOpenFileData
                    {
                        HyperlinkTipText = hyperlinkInfo.tooltip,
                        FilePath = hyperlinkInfo.target.Replace("file:///", null)
                    };
                }
                else
                {
                    var directory = Path.GetDirectoryName(FilePath);
                    hyperlinkData = new HyperlinkOpenFileData
                    {
                        HyperlinkTipText = hyperlinkInfo.tooltip,
                        FilePath = Path.GetFullPath(Path.Combine(directory, hyperlinkInfo.target))
                    };
                }
            }
            else if (!String.IsNullOrEmpty(hyperlinkInfo.target) && hyperlinkInfo.target.StartsWith("#幻灯片 "))
            {
                // The number after the prefix literal is parsed and offset by PrevPageIndex; for
                // example, prefix plus "4" with PrevPageIndex 2 gives page 6. A non-numeric rest
                // makes int.Parse throw.
                var pageIndex = int.Parse(hyperlinkInfo.target.Replace("#幻灯片 ", String.Empty)) + PrevPageIndex;
                hyperlinkData = new HyperlinkSwitchPageData { HyperlinkTipText = hyperlinkInfo.tooltip, SwitchPageType = HyperlinkSwitchPageType.SwitchTitlePage, PageIndex = pageIndex };
            }
            else if (String.IsNullOrEmpty(hyperlinkInfo.action) && !String.IsNullOrEmpty(hyperlinkInfo.target))
            {
                // With an empty action, a jump target names a relative move. Unknown jump words
                // keep SwitchPageType None but still create the data.
                if (hyperlinkInfo.target.StartsWith("#action?jump="))
                {
                    var jump = hyperlinkInfo.target.Replace("#action?jump=", String.Empty);
                    var jumpInt = HyperlinkSwitchPageType.None;
                    switch (jump)
                    {
                        case "firstslide":
                            jumpInt = HyperlinkSwitchPageType.SwitchFirstPage;
                            break;
                        case "lastslide":
                            jumpInt = HyperlinkSwitchPageType.SwitchLastPage;
                            break;
                        case "nextslide":
                            jumpInt = HyperlinkSwitchPageType.SwitchNextPage;
                            break;
                        case "previousslide":
                            jumpInt = HyperlinkSwitchPageType.SwitchPreviousPage;
                            break;
                    }
                    hyperlinkData = new HyperlinkSwitchPageData
                    {
                        HyperlinkTipText = hyperlinkInfo.tooltip,
                        SwitchPageType = jumpInt
                    };
                }
                else if (hyperlinkInfo.target.IndexOf("slide") > 0 && hyperlinkInfo.target.StartsWith("file:///"))
                {//跳转其他slide页面
                    var temp = hyperlinkInfo.target.Split('/');
                    var page = temp[temp.Length - 1];
                    var pageIndex = int.Parse(page.Replace("slide", String.Empty).Replace(".xml", String.Empty).Trim()) + PrevPageIndex;
                    hyperlinkData = new HyperlinkSwitchPageData
                    {
                        HyperlinkTipText = hyperlinkInfo.tooltip,
                        SwitchPageType = HyperlinkSwitchPageType.SwitchTitlePage,
                        PageIndex = pageIndex
                    };
                }
                else
                {
                    // Any other target opens as a URL unless it ends with "noaction", which gives
                    // no hyperlink data.
                    if (!hyperlinkInfo.target.EndsWith("noaction"))
                    {
                        hyperlinkData = new HyperlinkOpenURLData
                        {
                            HyperlinkTipText = hyperlinkInfo.tooltip,
                            Url = hyperlinkInfo.target
                        };
                    }
                }
            }
            else if (!String.IsNullOrEmpty(hyperlinkInfo.action) &&
                     hyperlinkInfo.action.StartsWith("ppaction://hlinkshowjump?jump="))
            {
                // Same jump words as the target form above, read here from the action string.
                var jump = hyperlinkInfo.action.Replace("ppaction://hlinkshowjump?jump=", String.Empty);
                var jumpInt = HyperlinkSwitchPageType.None;
                switch (jump)
                {
                    case "firstslide":
                        jumpInt = HyperlinkSwitchPageType.SwitchFirstPage;
                        break;
                    case "lastslide":
                        jumpInt = HyperlinkSwitchPageType.SwitchLastPage;
                        break;
                    case "nextslide":
                        jumpInt = HyperlinkSwitchPageType.SwitchNextPage;
                        break;
                    case "previousslide":
                        jumpInt = HyperlinkSwitchPageType.SwitchPreviousPage;
                        break;
                }
                hyperlinkData = new HyperlinkSwitchPageData
                {
                    HyperlinkTipText = hyperlinkInfo.tooltip,
                    SwitchPageType = jumpInt
                };
            }
            else if (hyperlinkInfo.action == "ppaction://hlinksldjump"
                  && !String.IsNullOrEmpty(hyperlinkInfo.target))
            {
                // The target is reduced to its slide number, for example "slide3.xml" gives 3, and
                // offset by PrevPageIndex.
                var pageIndex =
                    int.Parse(
                        hyperlinkInfo.target.Replace("slide", String.Empty).Replace(".xml", String.Empty).Trim()) + PrevPageIndex;
                hyperlinkData = new HyperlinkSwitchPageData
                {
                    HyperlinkTipText = hyperlinkInfo.tooltip,
                    SwitchPageType = HyperlinkSwitchPageType.SwitchTitlePage,
                    PageIndex = pageIndex
                };
            }
            return hyperlinkData;
        }
        #endregion

        #region 解析音视频

        /// <summary>
        /// Copies the parsed playback settings onto the video data; a null argument leaves
        /// everything unchanged.
        /// </summary>
        private void ParseVideoSetting(ItemDataVideo itemDataVideo, LOSlideVideoData videoData)
        {
            if (itemDataVideo != null && videoData != null)
            {
                // Autoplay maps to 1 and click-to-play to 0 before the cast to PLAYING_SETTING.
                itemDataVideo.StartSetting = (PLAYING_SETTING)(videoData.setting.isAutoPlay ? 1 : 0);
                // The full-screen flag is inverted into a mode number: full screen gives 0 and
                // windowed gives 1.
                itemDataVideo.FullScreenMode = videoData.setting.isFullScreen ? 0 : 1;
                itemDataVideo.bLoop = videoData.setting.isLoopPlay;
                itemDataVideo.bRewindAfterEnding = videoData.setting.isPlayedReturn;
                itemDataVideo.volumn = videoData.setting.volume;
                itemDataVideo.bHideWithoutPlaying = videoData.setting.isHideWithoutPlaying;
                itemDataVideo.bCutMedia = videoData.ClipInfo.clipContent.is_cut;
                itemDataVideo.startLocation = videoData.ClipInfo.clipContent.cut_st;
                itemDataVideo.endLocation = videoData.ClipInfo.clipContent.cut_end;
                itemDataVideo.coverImagePath = videoData.setting.imagePath;
            }

        }
        /// <summary>
        /// Copies the parsed playback settings onto the audio data; a null argument leaves
        /// everything unchanged.
        /// </summary>
        private void ParseAudioSetting(ItemDataAudio itemDataAudio, LOSlideAudioData audioData)
        {
            if (itemDataAudio != null && audioData != null)
            {
                itemDataAudio.fileTitle = audioData.title;
                itemDataAudio.isCrossPPTPlay = audioData.setting.isOverPage;
                itemDataAudio.startType = audioData.setting.isAutoPlay ? AudioStartType.auto : AudioStartType.click;
                itemDataAudio.isLoop = audioData.setting.isLoop;
                itemDataAudio.isHideWhenPlay = audioData.setting.isHideWhilePlay;
                itemDataAudio.bCutAudio = audioData.ClipInfo.clipContent.is_cut;
                itemDataAudio.startLocation = audioData.ClipInfo.clipContent.cut_st;
                itemDataAudio.endLocation = audioData.ClipInfo.clipContent.cut_end;
                itemDataAudio.volume = audioData.setting.volume;
                // Background play overrides four settings: cross-page play, hidden while playing,
                // looping and automatic start, whatever their parsed values were.
                if (audioData.setting.isBackgroundPlay)
                {
                    itemDataAudio.isCrossPPTPlay = true;
                    itemDataAudio.isHideWhenPlay = true;
                    itemDataAudio.isLoop = true;
                    itemDataAudio.startType = AudioStartType.auto;
                }
            }
        }

        /// <summary>
        /// Uses the item's icon when its file exists. With a fill, the fill is drawn under the
        /// stretched icon and the result is saved as a new PNG that becomes the icon path. Errors
        /// are logged, and the path set so far is kept.
        /// </summary>
        private void GenerateAudioIcon(ItemDataAudio itemDataAudio, LOSlideAudioData audioData)
        {
            try
            {
                string iconImagePath = audioData.iconImagePath;
                if (!string.IsNullOrEmpty(iconImagePath) && File.Exists(iconImagePath))
                {
                    itemDataAudio.iconPath = iconImagePath;
                    if (audioData.FillInfo.type != FillType.None)
                    {
                        // The fill is generated at the rectangle size in pixels, while the bitmap
                        // below is sized by the image DPI ratio. The fill is drawn at the origin
                        // without scaling, and the icon is stretched over the whole bitmap.
                        using (PImage fillImage = PImageAdapter.ImageFillHandler.Generate(audioData.FillInfo.ToFillParam(), (int)(audioData.rect.width), (int)(audioData.rect.height)))
                        {
                            if (fillImage != null)
                            {
                                float _width = audioData.rect.width * UnitConverter.ImageDpiRatio;
                                float _height = audioData.rect.height * UnitConverter.ImageDpiRatio;
                                int width = _width.CeilingPositive();
                                int height = _height.CeilingPositive();
                                using (Bitmap bitmap = new Bitmap(width, height))
                                {
                                    using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bitmap))
                                    {
                                        g.DrawImage(fillImage.GdiImage, 0, 0);
                                        using (var orgImage = PImage.FromFile(iconImagePath))
                                        {
                                            g.DrawImage(orgImage.GdiImage, new RectangleF(0, 0, width, height), new RectangleF(0, 0, orgImage.Width, orgImage.Height), GraphicsUnit.Pixel);
                                        }
                                    }
                                    string savePath = GetSavePath("audioPic", "png");
                                    // Written through the managed file API, which maps the "\\"-joined path as the icon's read does.
                                    using (var file = File.Create(savePath))
                                    {
                                        bitmap.Save(file, System.Drawing.Imaging.ImageFormat.Png);
                                    }
                                    itemDataAudio.iconPath = savePath;
                                }
                                fillImage.Dispose();
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogHelper.Log(string.Format("## Uni Error ## Cls:LOItemInstanceFactory Func:GenerateAudioIcon Info:{0}", e), LogHelper.LogType.Error);
            }

        }
        #endregion

        #region 兼容创建Hololens的函数
        /// <summary>
        /// Wraps existing item data in the matching instance type without any parsing or
        /// positioning. Unknown data types return null.
        /// </summary>
        public BaseInstance CreateItemInstanceByItemData(BaseData itemData, int itemCount = 1, bool modelProcess = true)
        {
            BaseInstance item = null;
            if (itemData is ItemDataText)
            {
                item = new ItemText(itemData as ItemDataText);
            }
            else if (itemData is ItemDataMath)
            {
                item = new ItemMathComp(itemData as ItemDataMath);
            }
            else if (itemData is ItemDataImage)
            {
                // Images get ignoreOutOfSize here too, matching every other ItemImageComp this
                // factory creates.
                item = new ItemImageComp(itemData as ItemDataImage) { ignoreOutOfSize = true };
            }
            else if (itemData is ItemDataPhotoWall)
            {
                // The photo wall component gets the same data both as its base Data and as its
                // typed field.
                item = new PhotoWallComp();
                item.Data = itemData;
                (item as PhotoWallComp).itemDataPhotoWall = itemData as ItemDataPhotoWall;
            }
            else if (itemData is ItemDataModel)
            {
                ItemDataModel data = itemData as ItemDataModel;
                // Models record the total item count, and modelProcess chooses whether model
                // processing is flagged YES or NO.
                data.nTotalNum = itemCount;
                if (modelProcess)
                {
                    data.modelProgres = ItemDataModel.ModelProgres.YES;
                }
                else
                {
                    data.modelProgres = ItemDataModel.ModelProgres.NO;
                }
                item = new ItemModel(data);
                item.Data = data;
            }
            else if (itemData is ItemDataVideo)
            {
                item = new ItemVideo(itemData as ItemDataVideo);
            }
            else if (itemData is ItemDataAudio)
            {
                item = new ItemAudio(itemData as ItemDataAudio);
            }
            else if (itemData is ItemDataChart)
            {
                item = new ItemChart(itemData as ItemDataChart);
            }
            else if (itemData is ItemDataShape2D)
            {
                item = new ItemShape2D(itemData as ItemDataShape2D);
            }
            else if (itemData is ItemDataForm)
            {
                item = new ItemFormComp(itemData as ItemDataForm);
            }
            else if (itemData is ItemDataWordCloud)
            {
                item = new ItemWordCloud(itemData as ItemDataWordCloud);
            }
            else if (itemData is ItemDataExtendFile)
            {
                item = new ItemExtendFile(itemData as ItemDataExtendFile);
            }
            else if (itemData is ItemDynamicNumberData)
            {
                item = new ItemDynamicNumber(itemData as ItemDynamicNumberData);
            }
            else if (itemData is ItemDataAIAssistant) {
                item = new ItemAIAssistant(itemData as ItemDataAIAssistant);
            }
            // Returns null when itemData matches none of the listed types, including when itemData
            // itself is null.
            return item;
        }
        #endregion
    }
}
