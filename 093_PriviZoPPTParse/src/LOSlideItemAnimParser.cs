/*
 * Turns the animation timeline of one slide page into AnimData entries and appends them to the
 * page's animDataList in _fileData. ParseAnimNode walks each top-level anim:par, resets the
 * per-page order counter, and hands every child of its anim:seq to ParseAnimGroupParNode, which
 * feeds each child into the recursive ParseGroupChildNode. A node carrying
 * presentation:preset-class becomes an effect: ParseAnimData reads its attributes and speed, then
 * SetAnimDataTargetId and SetAnimDataAudio fill in the target and the sound. An anim:set under a
 * node's parent is merged into the most recent effect instead of adding a new one, so list order
 * and the shared _curParsePageAnimOrderIndex depend on strict document order.
 */
using System;
using System.Text;
using System.Globalization;
using System.IO;
using PriviZo.PPTParseRender;
using UnityEngine;
using System.Linq;
namespace PriviZo.PPTParse
{
    /// <summary>
    /// Reuses the base parser's page index, file data and resource directories; the only state it
    /// adds is the running order counter.
    /// </summary>
    internal class LOSlideItemAnimParser : LOSlideItemParser
    {
        public LOSlideItemAnimParser(Style style, SlideFileData fileData, int pageIndex, string loTempResDir, string loBinResDir, string parseResSaveDir, string loVersion) : base(style, fileData, pageIndex,
            loTempResDir, loBinResDir, parseResSaveDir, loVersion)
        {

        }
        #region ParseAnimData
        //特效分组每个单独的特效  
        public AnimData ParseAnimData(NodeElement animDataNode)
        {
            // Builds a fresh AnimData from one effect node; fields whose attribute is absent keep
            // the defaults of AnimData.
            AnimData animData = new AnimData();
            // Attributes are read in document order; unknown names are ignored, and a later
            // duplicate of the same name overwrites an earlier one.
            for (NodeAttribute attribute = animDataNode.FirstAttribute(); attribute.IsValid(); attribute = attribute.NextAttribute())
            {
                switch (attribute.GetName())
                {
                    case "presentation:preset-class":
                        //动画类型。表示动画的4种类型。
                        //可以是值 entrance、exit、emphasis、motion-path、ole-action、media-call 或 custom 之一，如22.3.1.10 中所定义。
                        //（原AnimType）
                        SetAnimType(animData, attribute.GetValue());
                        break;
                    case "presentation:preset-id":
                        //presentation:preset-id
                        //动画的预设ID。
                        //预设ID是动画类型和某些应用程序关联。另一些应用程序可能没有定义某些
                        //动画的预设ID，这就可能需要用户返回文件格式转换。无效或未知的预设ID应保留
                        //到一个文件中，然后写回查看动画顺利完成到另一种格式。 预设ID字符串应为两个部分用“-”分隔
                        //第一部分是动画类型的名称（例如， wipe），用来指定内置动画或嵌入式动画。 因无法定义任意字符串内置动画效果的名称，所以第二个部分应该是一个唯一的标识符（不必是GUID），以这个名称的嵌入式动画产生效果，这个标识符中不包含“-”字符。
                        //（原AnimTypeId）
                        animData.AnimPresetId = attribute.GetValue();
                        break;
                    case "presentation:preset-sub-type":
                        animData.AnimPresetSubType = attribute.GetValue();
                        break;
                    case "anim:id":
                        //anim:id
                        //细分动画个体标识符
                        //其他动画声明这个id值，会导致多个特效指向同一个细分动画时，泛引用到同一个细分动画个体上。
                        //（原AnimId）
                        animData.AnimId = attribute.GetValue();
                        break;
                    case "smil:accelerate":
                        //smil:accelerate
                        //表示加速时间量，值以百分比和0~1之间的范围表示。
                        //（对应原AnimAccelerate）
                        animData.AnimAccelerate = float.Parse(attribute.GetValue(), CultureInfo.InvariantCulture);
                        break;
                    case "smil:decelerate":
                        //smil:decelerate
                        //表示减速时间量，值以百分比和0~1之间的范围表示。
                        //（对应原AnimDecelerate）
                        animData.AnimDecelerate = float.Parse(attribute.GetValue(), CultureInfo.InvariantCulture);
                        break;

                    case "smil:repeatCount":
                        // Only a whole number is kept; any other text, including a fractional
                        // count or a word value, falls back to a single play.
                        if (int.TryParse(attribute.GetValue(), out int number))
                        {
                            animData.AnimRepeatCount = number;
                        }
                        else
                        {
                            //字符串默认值
                            //SMIL中的值也可以是indefinite，这意味着动画将继续执行。 没有特殊的属性来指定动画，因此决定动画的数量是基于特效节点开始和结束的属性的。
                            //（原AnimRepeatCount）https://html.spec.whatwg.org/multipage/media.html#playing-the-media-resource
                            animData.AnimRepeatCount = 1;
                        }
                        break;
                    case "presentation:node-type":
                        //presentation:node-type（节点类型 for trigger character forms）
                        //特殊时间节点类型，在特效开始的动作下执行。
                        //值包括：
                        //on-click 应在单击时启动
                        //with-previous 与前一个特效同时启动
                        //after-previous 仅当前一个特效结束后开始
                        //timing-root 时间图的根节点
                        //main-sequence 主序列
                        //interactive-sequence 交互序列
                        animData.AnimStartType = attribute.GetValue();
                        break;
                }
            }
            // The speed check looks at anim:set first, then anim:transitionFilter, then
            // anim:animateTransform; FirstNode gives an invalid element when none exists, so
            // IsValid guards every branch.
            var animSetNode = animDataNode.FirstNode("anim:set");
            if (!animSetNode.IsValid())
            {
                //备用方案1
                if (animDataNode.FirstNode("anim:transitionFilter").IsValid())
                {
                    animSetNode = animDataNode.FirstNode("anim:transitionFilter");
                }
                else if (animDataNode.FirstNode("anim:animateTransform").IsValid())
                {
                    animSetNode = animDataNode.FirstNode("anim:animateTransform");
                }
            }
            if (animSetNode.IsValid())
            {
                string endNode = string.Empty;
                // endNode stays empty unless nd:pendCondLst is present, so an indefinite duration
                // without that attribute always resolves to NextPage.
                if (animSetNode.HasAttribute("nd:pendCondLst"))
                {
                    endNode = animSetNode.AttributeString("nd:pendCondLst");
                }
                // An indefinite duration means the effect waits on a user action: onNext maps to
                // NextClick and every other end condition maps to NextPage.
                if (animSetNode.AttributeString("smil:dur") == "indefinite")
                {
                    if (endNode == "onNext")
                    {
                        animData.SpeedType = ActionSpeedType.NextClick;
                    }
                    else
                    {
                        animData.SpeedType = ActionSpeedType.NextPage;
                    }
                }
            }
            // Timed effects get a speed bucket from the longest smil:dur among the node's direct
            // children only; grandchildren are not scanned.
            if (animData.SpeedType != ActionSpeedType.NextClick && animData.SpeedType != ActionSpeedType.NextPage)
            {
                float maxDur = 0;
                float dur = 0;
                for (NodeElement node = animDataNode.FirstNode(); node.IsValid(); node = node.NextSibling())
                {
                    if (node.HasAttribute("smil:dur"))
                    {
                        // The s suffix is stripped before parsing, so 1.5s reads as 1.5; values
                        // that still fail to parse are skipped and leave maxDur unchanged.
                        if (float.TryParse(node.AttributeString("smil:dur").Replace("s", ""), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out dur))
                        {
                            if (maxDur <= dur)
                            {
                                maxDur = dur;
                            }
                        }
                    }
                }
                // The bucket uses the rounded maximum, so the 0.5 limit only admits 0: 0.4 rounds
                // to 0 and gives VeryFast, 1.4 rounds to 1 and gives Fast, 4.6 rounds to 5 and
                // gives LittleSlow. With no parsable duration maxDur stays 0, which also gives
                // VeryFast.
                if (Mathf.Round(maxDur) <= (0.5f))
                {
                    animData.SpeedType = ActionSpeedType.VeryFast;
                }
                else if (Mathf.Round(maxDur) <= (1))
                {
                    animData.SpeedType = ActionSpeedType.Fast;
                }
                else if (Mathf.Round(maxDur) <= (2))
                {
                    animData.SpeedType = ActionSpeedType.Normal;
                }
                else if (Mathf.Round(maxDur) <= (3))
                {
                    animData.SpeedType = ActionSpeedType.Slow;
                }
                else if (Mathf.Round(maxDur) <= (5))
                {
                    animData.SpeedType = ActionSpeedType.LittleSlow;
                }
                else if (Mathf.Round(maxDur) <= (10))
                {
                    animData.SpeedType = ActionSpeedType.VerySlow;
                }
                else if (Mathf.Round(maxDur) <= (20))
                {
                    animData.SpeedType = ActionSpeedType.VeryVerySlow;
                }
                else
                {
                    animData.SpeedType = ActionSpeedType.Fast;
                }
            }
            return animData;
        }
        #endregion
        //一个视图一个动画
        public void ParseAnimNode(NodeElement xmlPageNode)
        {
            // Entry point for a page's timing tree. Any exception inside is logged with _pageIndex
            // and swallowed, so effects added before the failure stay in animDataList and the
            // caller sees no error.
            try
            {
                for (NodeElement animationParNode = xmlPageNode.FirstNode(null); animationParNode.IsValid(); animationParNode = animationParNode.NextSibling(null))
                {
                    //第一个par节点
                    if (animationParNode.GetName() == "anim:par")
                    {
                        // The order counter restarts at -1 for each top-level anim:par, so the
                        // first effect added under it gets AnimOrderIndex 0.
                        _curParsePageAnimOrderIndex = -1;
                        //先找seq
                        NodeElement animationSeqNode = animationParNode.FirstNode("anim:seq");
                        if (animationSeqNode.IsValid())
                        {
                            //开始动画组
                            for (NodeElement animNode = animationSeqNode.FirstNode(); animNode.IsValid(); animNode = animNode.NextSibling())
                            {
                                // Each direct child of the anim:seq is handled in turn, and this
                                // order decides the order in which effects are appended.
                                ParseAnimGroupParNode(animNode);
                            }
                        }
                    }
                }

            }
            catch (Exception e)
            {
                PLog.LogError(string.Format("## 3DPPT LOParse Log ## {0} 页动画节点解析错误", _pageIndex));
                PLog.LogError(string.Format("## 3DPPT LOParse Log ##  Exception : {0}", e.ToString()));

            }
        }
        /// <summary>
        /// Last order index handed out on this page. ParseGroupChildNode pre-increments it, so
        /// indexes run 0, 1, 2 with no gap for effects that were dropped for lack of a target.
        /// </summary>
        private int _curParsePageAnimOrderIndex = -1;
        void ParseAnimGroupParNode(NodeElement animParNode)
        {
            // Passes each child together with the group node itself as its parent, which
            // ParseGroupChildNode needs for its anim:set lookup.
            if (animParNode.IsValid())
            {
                for (NodeElement animationNode = animParNode.FirstNode(null); animationNode.IsValid(); animationNode = animationNode.NextSibling(null))
                {
                    ParseGroupChildNode(animationNode, animParNode);
                }
            }
        }
        /// <summary>
        /// 组合动画子节点解析
        /// </summary>
        /// <param name="animationParNode"></param>
        void ParseGroupChildNode(NodeElement animationParNode, NodeElement animationNode)
        {
            // The first parameter is the node being examined and the second is its parent.
            // curItemAnimData is captured before this node can add anything, so it is the effect
            // left by earlier nodes, or null before the page's first effect.
            AnimData curItemAnimData = null;
            if (_fileData.filePageDic[_pageIndex].animDataList.Count >= 1)
            {
                curItemAnimData = _fileData.filePageDic[_pageIndex].animDataList.Last();
            }
            bool isOver = false;
            // A node with preset-class counts as an effect. Its subtree is not searched further,
            // because isOver is set even when no target is found and nothing is added.
            if (animationParNode.HasAttribute("presentation:preset-class"))
            {
                isOver = true;
                AnimData animData = ParseAnimData(animationParNode);
                //排序后比较方便 如果par特殊
                SetAnimDataTargetId(animationParNode, animData);
                SetAnimDataAudio(animationParNode, animData);
                // Effects with no resolvable target are dropped and do not consume an order index.
                if (animData.AnimTargetId != null)
                {
                    animData.AnimOrderIndex = ++_curParsePageAnimOrderIndex;
                    _fileData.filePageDic[_pageIndex].animDataList.Add(animData);
                }
            }
            //特殊动画继承流程
            if (curItemAnimData != null)
            {
                //transitionFilter par>set>transformNode
                if (animationNode.FirstNode("anim:set").IsValid() && _fileData.filePageDic[_pageIndex].animDataList.Count > 0)
                {
                    // This branch runs only when an earlier effect exists and the parent has an
                    // anim:set child. It edits existing entries instead of adding one, and it also
                    // stops the descent into this node's children.
                    NodeElement animSetNode = animationNode.FirstNode("anim:set");
                    if (animSetNode.HasAttribute("smil:begin"))
                    {
                        //有beginEnd属性
                        string setBeginString = animSetNode.AttributeString("smil:begin");
                        // lastAnimData may be the effect just added above, while curItemAnimData
                        // is the one that existed before. A begin of exactly AnimId plus .end (for
                        // AnimId a1, the text a1.end) marks the last effect to hide when it
                        // finishes.
                        AnimData lastAnimData = _fileData.filePageDic[_pageIndex].animDataList.Last();
                        string beginString = $"{lastAnimData.AnimId}.end";
                        if (beginString == setBeginString)
                        {
                            lastAnimData.isPlayOverHide = true;
                        }
                    }
                    if (animSetNode.HasAttribute("smil:targetElement"))
                    {
                        string setTarget = animSetNode.AttributeString("smil:targetElement");
                        // smil:to is copied only when the set targets the same element as the
                        // earlier effect; a mismatch leaves AnimTo untouched.
                        if (curItemAnimData.AnimTargetId == setTarget)
                        {
                            if (animSetNode.HasAttribute("smil:to"))
                            {
                                curItemAnimData.AnimTo = animSetNode.AttributeString("smil:to");
                            }
                        }
                    }
                    isOver = true;
                }
            }
            if (!isOver)//继续查找
            {
                // A node that is neither an effect nor handled by the set branch is treated as a
                // container. The search recurses into its children with this node as their parent,
                // so recursion depth follows the nesting of the timing tree.
                for (NodeElement childAnimationNode = animationParNode.FirstNode(null); childAnimationNode.IsValid(); childAnimationNode = childAnimationNode.NextSibling(null))
                {
                    ParseGroupChildNode(childAnimationNode, animationParNode);
                }
            }
        }

        /// <summary>
        /// Takes the target from the first matching child element in a fixed priority: anim:set,
        /// anim:animateMotion, anim:animateColor, anim:animate, anim:transitionFilter, then
        /// anim:animateTransform. Only the first child of each name is checked, and one without
        /// smil:targetElement falls through to the next kind.
        /// </summary>
        void SetAnimDataTargetId(NodeElement animationParNode, AnimData animData)
        {
            if (animationParNode.GetChildNodeCount() > 0)
            {
                if (animationParNode.FirstNode("anim:set").IsValid())
                {
                    if (animationParNode.FirstNode("anim:set").HasAttribute("smil:targetElement"))
                    {
                        animData.AnimTargetId = animationParNode.FirstNode("anim:set").AttributeString("smil:targetElement");
                        return;
                    }
                }
                if (animationParNode.FirstNode("anim:animateMotion").IsValid())
                {
                    if (animationParNode.FirstNode("anim:animateMotion").HasAttribute("smil:targetElement"))
                    {
                        animData.AnimTargetId = animationParNode.FirstNode("anim:animateMotion").AttributeString("smil:targetElement");
                        return;
                    }
                }
                if (animationParNode.FirstNode("anim:animateColor").IsValid())
                {
                    if (animationParNode.FirstNode("anim:animateColor").HasAttribute("smil:targetElement"))
                    {
                        animData.AnimTargetId = animationParNode.FirstNode("anim:animateColor").AttributeString("smil:targetElement");
                        return;
                    }
                }
                if (animationParNode.FirstNode("anim:animate").IsValid())
                {
                    if (animationParNode.FirstNode("anim:animate").HasAttribute("smil:targetElement"))
                    {
                        animData.AnimTargetId = animationParNode.FirstNode("anim:animate").AttributeString("smil:targetElement");
                        return;
                    }
                }
                if (animationParNode.FirstNode("anim:transitionFilter").IsValid())
                {
                    if (animationParNode.FirstNode("anim:transitionFilter").HasAttribute("smil:targetElement"))
                    {
                        animData.AnimTargetId = animationParNode.FirstNode("anim:transitionFilter").AttributeString("smil:targetElement");
                        return;
                    }
                }
                if (animationParNode.FirstNode("anim:animateTransform").IsValid())
                {
                    if (animationParNode.FirstNode("anim:animateTransform").HasAttribute("smil:targetElement"))
                    {
                        animData.AnimTargetId = animationParNode.FirstNode("anim:animateTransform").AttributeString("smil:targetElement");
                        return;
                    }
                }
                // Last resort: an anim:iterate node carries the target on itself. Because this
                // sits inside the child-count check, a childless iterate node gets no target and
                // AnimTargetId stays null.
                if (animationParNode.IsValid() && animationParNode.HasAttribute("smil:targetElement") && animationParNode.GetName() == "anim:iterate")
                {
                    animData.AnimTargetId = animationParNode.AttributeString("smil:targetElement");
                }
            }
        }
        /// <summary>
        /// Audio can come from two places; when both apply, the xlink:href result is written last
        /// and wins.
        /// </summary>
        void SetAnimDataAudio(NodeElement animationParNode, AnimData animData)
        {
            NodeElement audioNode = animationParNode.FirstNode("anim:audio");
            if (audioNode.IsValid())
            {
                if (audioNode.HasAttribute("nd:paudio"))
                {
                    // nd:paudio holds Base64 of UTF-8 XML; the sound name is read from the first
                    // child of p:tgtEl under the root's first child.
                    string pAudioTxt = Encoding.UTF8.GetString(Convert.FromBase64String(audioNode.AttributeString("nd:paudio")));
                    RapidXmlParser rapidXmlParser = new RapidXmlParser();
                    rapidXmlParser.Load(pAudioTxt);
                    NodeElement pAudioRootNode = rapidXmlParser.FirstNode(null);
                    if (pAudioRootNode.IsValid())
                    {
                        //p:cTn
                        NodeElement pCTnNode = pAudioRootNode.FirstNode(null);
                        pCTnNode = pCTnNode.FirstNode("p:tgtEl");
                        NodeElement childAnimationNode = pCTnNode.FirstNode(null);
                        if (childAnimationNode.IsValid())
                        {
                            if (childAnimationNode.HasAttribute("name"))
                            {
                                string audioName = childAnimationNode.AttributeString("name");
                                // The name is joined to _loTempResDir with a backslash. The path
                                // is kept only if that file exists, so a missing file leaves
                                // AnimAudioFilePath unset.
                                string scrFilePath = $"{_loTempResDir}\\{audioName}";
                                if (File.Exists(scrFilePath))
                                {
                                    animData.AnimAudioFilePath = scrFilePath;
                                }
                            }
                        }
                    }
                    rapidXmlParser.Dispose();
                }
                if (_fileData.parseFileType == ParseFileType.PPT)
                {
                    if (audioNode.HasAttribute("xlink:href"))//link
                    {
                        string filePath = Uri.UnescapeDataString(audioNode.AttributeString("xlink:href"));
                        if (filePath.StartsWith("file:///"))
                        {
                            animData.AnimAudioFilePath = filePath.Replace("file:///", null);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Maps the preset-class text to AnimType; a value outside the listed ones leaves AnimType
        /// as it was.
        /// </summary>
        void SetAnimType(AnimData animData, string value)
        {
            switch (value)
            {
                case "custom":
                    //自定义特效
                    animData.AnimType = AnimType.Custom;
                    break;
                case "entrance":
                    //由一个视图的显示初始化开始的特效
                    animData.AnimType = AnimType.Entrance;
                    break;
                case "exit":
                    //由视图隐藏初始化开始的特效
                    animData.AnimType = AnimType.Exit;
                    break;
                case "emphasis":
                    //用于突出显示视图的行动(组合旋转动画)
                    animData.AnimType = AnimType.Emphasis;
                    break;
                case "motion-path":
                    //影响目的地切换节点行动。
                    animData.AnimType = AnimType.MotionPath;
                    break;
                case "ole-action":
                    //动作调用OLE对象
                    animData.AnimType = AnimType.OLEAction;
                    break;
                case "media-call":
                    //影响媒体节点(视频音频动画目标动作)
                    animData.AnimType = AnimType.MediaCall;
                    break;
            }
        }
    }
}
