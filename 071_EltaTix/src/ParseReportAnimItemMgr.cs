/*
 * Builds the animation part of a parse report. SetAnimData stores a list of animations flagged as
 * unsupported, and both query methods check that list against the actions found on the pages of
 * the file identified by FileId. HasUnsupportedItem reports whether any flagged action is still
 * present. GetUnsupportedScrollItem groups the remaining ones into one entry per display name.
 * That name comes from GetUnsupportedAnimName, which joins a category label to a localized preset
 * label taken from four static switch tables, or to the raw preset id when no table entry exists.
 * SetAnimData must run first, or the queries return null or false.
 */
using System.Collections.Generic;
using GalroRo;
using SylaTec.LO;
using PriviZo.ActionComponent;
using PriviZo.PPTFile;
using PriviZo.PPTPage;
using UnityEngine;
using PriviZo.PPTParse;
using MultiLanguage;

namespace EltaTix
{
    /// <summary>
    /// 报告解析结果：动画项管理类
    /// </summary>
    class ParseReportAnimItemMgr : ParseReportItemMgrBase<ParseReportAnimItemMgr>
    {
        /// <summary>
        /// Stores the caller's list reference without copying it, so later changes the caller makes
        /// to that list are seen by both query methods.
        /// </summary>
        public void SetAnimData(List<UnsupportedAnimation> data)
        {
            // Passing null or an empty list is accepted; afterwards GetUnsupportedScrollItem
            // returns null and HasUnsupportedItem returns false.
            this._animList = data;
        }

        /// <summary>
        /// 获取不支持的类型下的动作ID
        /// </summary>
        public List<ParseResultAnimItemData> GetUnsupportedScrollItem()
        {
            // With no flagged animations there is nothing to group, so null is returned rather
            // than an empty list; callers must handle both null and an empty result.
            if (_animList == null || _animList.Count == 0)
                return null;

            //获取文档所有的动作数据
            List<ActionData> allActionDataList = new List<ActionData>();

            // The file is looked up on every call instead of being held by this class.
            FileInstance fileInstance = FileManager.Instance.GetFileById(FileId);
            // An unknown FileId gives the same null result as an empty flag list.
            if (null == fileInstance)
                return null;

            // Collects the actions of every page into one flat list, visiting pages in index order
            // from 0 to PageCount - 1.
            for (int i = 0; i < fileInstance.PageCount; ++i)
            {
                // Each page instance is used only as an argument to GetActions.
                var pageInstance = fileInstance.GetPage(i);

                //获取页面的动作数据
                var actions = FileManager.Instance.GetActions(fileInstance, pageInstance);

                // The combined list serves only as a membership set for the filter below, so its
                // order has no effect on the result.
                allActionDataList.AddRange(actions);
            }

            //动画分类
            List<ParseResultAnimItemData> actionIDCategoryList = new List<ParseResultAnimItemData>();

            // Walks the flagged animations in their stored order, so groups appear in the result
            // in the order in which their first member is met.
            for (int i = 0; i < _animList.Count; ++i)
            {
                // Each entry is checked in turn and skipped if any piece it needs is missing,
                // rather than ending the scan.
                var unAnim = _animList[i];

                // Null entries and entries without an action are skipped instead of stopping the
                // loop.
                if (unAnim == null || unAnim.actionData == null)
                    continue;

                // Keeps only animations whose action appears in the collected page actions.
                // List.Contains compares with ActionData's Equals and scans the whole list for
                // each flagged animation.
                if (!allActionDataList.Contains(unAnim.actionData))
                    continue;


                // oriAnimData supplies the category and the preset id used to build the name, so
                // an entry without it cannot be named.
                var oriAnimData = unAnim.oriAnimData;
                // Entries without source animation data are dropped even though their action is
                // present in the document.
                if (oriAnimData == null)
                    continue;

                // The name is also the grouping key, so two animations with the same category
                // label and the same preset label share one group even when their preset ids
                // differ, as with the octagon and 8-point-star motion paths below.
                string animName = GetUnsupportedAnimName(oriAnimData);
                // Skips any entry whose computed name is null or empty.
                if (string.IsNullOrEmpty(animName))
                    continue;

                // Find is a linear search over the groups built so far and matches the localized
                // name by exact string equality.
                ParseResultAnimItemData animItemData = actionIDCategoryList.Find(x => x.oldAnimName == animName);
                // A null result means this name has not been seen yet in the current call.
                if (animItemData == null)
                {
                    // Only the first animation met for a name creates the group, so its
                    // actionTemplateId alone sets newActionID, and later members with a different
                    // template id leave it unchanged. Enum.Parse throws ArgumentNullException on a
                    // null id and ArgumentException when the text is neither an ActionTypeID
                    // member name nor a number; the match is case-sensitive.
                    animItemData = new ParseResultAnimItemData()
                    {
                        oldAnimName = animName,
                        newActionID = (ActionTypeID)System.Enum.Parse(typeof(ActionTypeID), unAnim.actionData.actionTemplateId)
                    };
                    // The group is added before the action is attached below, so the first member
                    // goes through AddActionInfo in the same way as every later one.
                    actionIDCategoryList.Add(animItemData);
                }

                //添加到折叠项下
                animItemData.AddActionInfo(unAnim.actionData);
            }

            // The list can be empty when every flagged animation was filtered out, which callers
            // can tell apart from the null returned for empty input or a missing file.
            return actionIDCategoryList;
        }

        /// <summary>
        /// 是否存在不支持的动作
        /// </summary>
        /// <returns></returns>
        public bool HasUnsupportedItem()
        {
            // Uses the same early exit as GetUnsupportedScrollItem, reported here as false.
            if (_animList == null || _animList.Count == 0)
            {
                // False here means that no animations were flagged at all.
                return false;
            }

            // Resolves the document in the same way as GetUnsupportedScrollItem, so both methods
            // check against the same set of page actions.
            var fileInstance = FileManager.Instance.GetFileById(FileId);
            // A missing file counts as having nothing unsupported.
            if (null == fileInstance)
            {
                // The result matches the null returned by GetUnsupportedScrollItem in this case.
                return false;
            }

            //获取文档所有的动作数据
            List<ActionData> allActionDataList = new List<ActionData>();

            // Repeats the page walk of GetUnsupportedScrollItem to build the same flat list of
            // actions.
            for (int i = 0; i < fileInstance.PageCount; ++i)
            {
                // Pages are fetched by index from 0 up to PageCount - 1.
                PageInstance pageInstance = fileInstance.GetPage(i);

                //获取页面的动作数据
                var actions = FileManager.Instance.GetActions(fileInstance, pageInstance);

                // Every page's actions are added before any check runs, because a flagged action
                // may belong to any page.
                allActionDataList.AddRange(actions);
            }

            // Stops at the first flagged action that is still present in the document. Unlike
            // GetUnsupportedScrollItem, it does not check oriAnimData or the name, so it can
            // return true while the grouped list is empty.
            for (int i = 0; i < _animList.Count; ++i)
            {
                // Membership is tested with List.Contains, which uses ActionData's Equals, just as
                // the filter in GetUnsupportedScrollItem does.
                if (allActionDataList.Contains(_animList[i].actionData))
                {
                    // One match is enough to answer, so the remaining entries are not examined.
                    return true;
                }
            }

            // Reached only when no flagged action matched any page action.
            return false;
        }




        /// <summary>
        /// 获取不支持的动画名称
        /// </summary>
        public static string GetUnsupportedAnimName(AnimData animData)
        {
            // animData must not be null; GetUnsupportedScrollItem checks oriAnimData before
            // calling. The preset id is used both to choose a table entry and as the fallback
            // label.
            string animPresetId = animData.AnimPresetId;

            // Both parts start as null. Each named category sets both of them, while the default
            // case sets only animType.
            string animType = null;
            string animName = null;
            // The category chooses both the prefix label and the table that is searched. A preset
            // id is looked up only in the table for its own category, so an entrance id under the
            // Exit category finds no entry and falls back.
            switch (animData.AnimType)
            {
                // Entrance labels come from the entrance table, keyed by preset id.
                case AnimType.Entrance:
                    animType = MultiLanguageManager.Instance.GetStringByID("Animation_Text_Entrance");
                    animName = GetEntranceAnimName(animPresetId);
                    break;

                // Emphasis ids are searched only in the emphasis table.
                case AnimType.Emphasis:
                    animType = MultiLanguageManager.Instance.GetStringByID("Animation_Emphasis");
                    animName = GetEmphasisAnimName(animPresetId);
                    break;

                // Exit ids share many localization keys with entrance ids, so this prefix is what
                // separates, for example, an entrance wipe from an exit wipe in the final name.
                case AnimType.Exit:
                    animType = MultiLanguageManager.Instance.GetStringByID("Animation_Exit");
                    animName = GetExitAnimName(animPresetId);
                    break;

                // Motion paths use their own table, which also handles the empty preset id.
                case AnimType.MotionPath:
                    animType = MultiLanguageManager.Instance.GetStringByID("Animation_Motion_Paths");
                    animName = GetMotionPathAnimName(animPresetId);
                    break;

                default:
                    // Any other category uses the enum member name as its prefix and leaves
                    // animName null, so the name always falls back to the preset id.
                    animType = animData.AnimType.ToString();
                    break;
            }

            // Also reached when a table has no entry for the id, or when the localization lookup
            // returns null or empty text.
            if (string.IsNullOrEmpty(animName))
            {
                // Example: category Exit with preset "ooo-exit-foo" logs a warning and yields the
                // Exit label, a hyphen and "ooo-exit-foo".
                animName = animPresetId;
                // The warning is logged on every fallback, so one unknown preset can log once for
                // each flagged animation that uses it.
                Debug.LogWarning("暂未解析的动画:" + animPresetId);
            }

            // The result always contains the hyphen, so it is never empty. Example: Entrance with
            // "ooo-entrance-wipe" gives the Entrance label, a hyphen and the Wipe label; a null
            // preset id with no table match gives the label followed by a bare hyphen.
            return animType + "-" + animName;
        }

        /// <summary>
        /// 获取进入动画名称
        /// </summary>
        static string GetEntranceAnimName(string animPresetId)
        {
            // The localization singleton is fetched once and reused for every case.
            MultiLanguageManager mltMgr = MultiLanguageManager.Instance;

            string animName;
            // A string switch matches exactly and is case-sensitive, and a null id goes to
            // default. Several keys here, such as those for wipe, box and split, are also used by
            // the exit table; only the category prefix tells those names apart.
            switch (animPresetId)
            {
                case "ooo-entrance-venetian-blinds":
                    animName = mltMgr.GetStringByID("Animation_Type_Blinds");
                    break;
                case "ooo-entrance-wipe":
                    animName = mltMgr.GetStringByID("OfficeAnim_Wipe");
                    break;
                case "ooo-entrance-appear":
                    animName = mltMgr.GetStringByID("Animation_Type_Appear");
                    break;
                case "ooo-entrance-fly-in":
                    animName = mltMgr.GetStringByID("Animation_Type_Fly_In");
                    break;
                case "ooo-entrance-box":
                    animName = mltMgr.GetStringByID("Animation_Type_Box");
                    break;
                case "ooo-entrance-diagonal-squares":
                    animName = mltMgr.GetStringByID("OfficeAnim_Squares");
                    break;
                case "ooo-entrance-diamond":
                    animName = mltMgr.GetStringByID("Animation_Type_Rombo");
                    break;
                case "ooo-entrance-wheel":
                    animName = mltMgr.GetStringByID("Animation_Type_Wheel");
                    break;
                case "ooo-entrance-split":
                    animName = mltMgr.GetStringByID("OfficeAnim_Split");
                    break;
                case "ooo-entrance-checkerboard":
                    animName = mltMgr.GetStringByID("OfficeAnim_Checkerboard");
                    break;
                case "ooo-entrance-peek-in":
                    animName = mltMgr.GetStringByID("OfficeAnim_PeekIn");
                    break;
                case "ooo-entrance-plus":
                    animName = mltMgr.GetStringByID("OfficeAnim_Plus");
                    break;
                case "ooo-entrance-random-bars":
                    animName = mltMgr.GetStringByID("OfficeAnim_RandomBars");
                    break;
                case "ooo-entrance-dissolve-in":
                    animName = mltMgr.GetStringByID("OfficeAnim_DissolveIn");
                    break;
                case "ooo-entrance-wedge":
                    animName = mltMgr.GetStringByID("OfficeAnim_Wedge");
                    break;
                case "ooo-entrance-circle":
                    animName = mltMgr.GetStringByID("Animation_Type_CircularEextension");
                    break;
                case "ooo-entrance-fade-in":
                    animName = mltMgr.GetStringByID("Animation_Type_Fade_In");
                    break;
                case "ooo-entrance-fade-in-and-zoom":
                    animName = mltMgr.GetStringByID("OfficeAnim_Zoom");
                    break;
                case "ooo-entrance-fade-in-and-swivel":
                    animName = mltMgr.GetStringByID("Animation_Type_Rotate");
                    break;
                case "ooo-entrance-expand":
                    animName = mltMgr.GetStringByID("OfficeAnim_Expand");
                    break;
                case "ooo-entrance-turn-and-grow":
                    animName = mltMgr.GetStringByID("OfficeAnim_TurnAndGrow");
                    break;
                case "ooo-entrance-spin-in":
                    animName = mltMgr.GetStringByID("OfficeAnim_SpinIn");
                    break;
                case "ooo-entrance-zoom":
                    animName = mltMgr.GetStringByID("OfficeAnim_BasicZoom");
                    break;
                case "ooo-entrance-ascend":
                    animName = mltMgr.GetStringByID("OfficeAnim_Ascend");
                    break;
                case "ooo-entrance-stretchy":
                    animName = mltMgr.GetStringByID("OfficeAnim_Stretchy");
                    break;
                case "ooo-entrance-rise-up":
                    animName = mltMgr.GetStringByID("OfficeAnim_RiseUp");
                    break;
                case "ooo-entrance-descend":
                    animName = mltMgr.GetStringByID("OfficeAnim_Descend");
                    break;
                case "ooo-entrance-compress":
                    animName = mltMgr.GetStringByID("OfficeAnim_Compress");
                    break;
                case "ooo-entrance-center-revolve":
                    animName = mltMgr.GetStringByID("OfficeAnim_CenterRevolve");
                    break;
                case "ooo-entrance-bounce":
                    animName = mltMgr.GetStringByID("OfficeAnim_Bounce");
                    break;
                case "ooo-entrance-boomerang":
                    animName = mltMgr.GetStringByID("OfficeAnim_Boomerang");
                    break;
                case "ooo-entrance-float":
                    animName = mltMgr.GetStringByID("OfficeAnim_Float");
                    break;
                case "ooo-entrance-whip":
                    animName = mltMgr.GetStringByID("OfficeAnim_Whip");
                    break;
                case "ooo-entrance-swivel":
                    animName = mltMgr.GetStringByID("OfficeAnim_BasicSwivel");
                    break;
                case "ooo-entrance-flip":
                    animName = mltMgr.GetStringByID("OfficeAnim_Flip");
                    break;
                case "ooo-entrance-spiral-in":
                    animName = mltMgr.GetStringByID("OfficeAnim_SpiralIn");
                    break;
                case "ooo-entrance-curve-up":
                    animName = mltMgr.GetStringByID("OfficeAnim_CurveUp");
                    break;
                case "ooo-entrance-pinwheel":
                    animName = mltMgr.GetStringByID("OfficeAnim_Pinwheel");
                    break;
                case "ooo-entrance-falling-in":
                    animName = mltMgr.GetStringByID("OfficeAnim_FallingIn");
                    break;
                case "ooo-entrance-movie-credits":
                    animName = mltMgr.GetStringByID("OfficeAnim_Credits");
                    break;
                case "ooo-entrance-fly-in-slow":
                    animName = mltMgr.GetStringByID("WPSAnim_FlyInSlow");
                    break;
                case "ooo-entrance-flash-once":
                    animName = mltMgr.GetStringByID("WPSAnim_Flash");
                    break;
                case "ooo-entrance-ease-in":
                    animName = mltMgr.GetStringByID("WPSAnim_EaseIn");
                    break;
                case "ooo-entrance-colored-lettering":
                    animName = mltMgr.GetStringByID("WPSAnim_ColoredLettering");
                    break;
                case "ooo-entrance-breaks":
                    animName = mltMgr.GetStringByID("WPSAnim_Breaks");
                    break;
                case "ooo-entrance-glide":
                    animName = mltMgr.GetStringByID("WPSAnim_Glide");
                    break;
                case "ooo-entrance-sling":
                    animName = mltMgr.GetStringByID("WPSAnim_Sling");
                    break;
                case "ooo-entrance-thread":
                    animName = mltMgr.GetStringByID("WPSAnim_Thread");
                    break;
                case "ooo-entrance-random":
                    animName = mltMgr.GetStringByID("WPSAnim_Random");
                    break;

                // Returns null for unknown ids so that GetUnsupportedAnimName falls back to the
                // raw preset id.
                default:
                    animName = null;
                    break;
            }

            // Returns either a localized label or null; the caller treats null and empty text
            // alike.
            return animName;
        }

        /// <summary>
        /// 获取强调动画名称
        /// </summary>
        static string GetEmphasisAnimName(string animPresetId)
        {
            // Fetched once, as in the entrance table.
            MultiLanguageManager mltMgr = MultiLanguageManager.Instance;

            string animName;
            // Keys here can match keys in other tables, such as OfficeAnim_Wave, which the motion
            // path wave also uses; the category prefix keeps the final names apart.
            switch (animPresetId)
            {
                case "ooo-emphasis-grow-and-shrink":
                    animName = mltMgr.GetStringByID("OfficeAnim_GrowAndShrink");
                    break;
                case "ooo-emphasis-fill-color":
                    animName = mltMgr.GetStringByID("OfficeAnim_FillColor");
                    break;
                case "ooo-emphasis-transparency":
                    animName = mltMgr.GetStringByID("OfficeAnim_Transparency");
                    break;
                case "ooo-emphasis-spin":
                    animName = mltMgr.GetStringByID("OfficeAnim_Spin");
                    break;
                case "ooo-emphasis-line-color":
                    animName = mltMgr.GetStringByID("OfficeAnim_LineColor");
                    break;
                case "ooo-emphasis-font-color":
                    animName = mltMgr.GetStringByID("OfficeAnim_FontColor");
                    break;
                case "ooo-emphasis-lighten":
                    animName = mltMgr.GetStringByID("OfficeAnim_Lighten");
                    break;
                case "ooo-emphasis-complementary-color":
                    animName = mltMgr.GetStringByID("OfficeAnim_ComplementaryColor");
                    break;
                case "ooo-emphasis-complementary-color-2":
                    animName = mltMgr.GetStringByID("OfficeAnim_ComplementaryColor2");
                    break;
                case "ooo-emphasis-desaturate":
                    animName = mltMgr.GetStringByID("OfficeAnim_Desaturate");
                    break;
                case "ooo-emphasis-contrasting-color":
                    animName = mltMgr.GetStringByID("OfficeAnim_ContrastingColor");
                    break;
                case "ooo-emphasis-color-blend":
                    animName = mltMgr.GetStringByID("OfficeAnim_ColorBlend");
                    break;
                case "ooo-emphasis-color-over-by-word":
                    animName = mltMgr.GetStringByID("OfficeAnim_BrushColor");
                    break;
                case "ooo-emphasis-bold-flash":
                    animName = mltMgr.GetStringByID("OfficeAnim_BoldFlash");
                    break;
                case "ooo-emphasis-darken":
                    animName = mltMgr.GetStringByID("OfficeAnim_Darken");
                    break;
                case "ooo-emphasis-flash-bulb":
                    animName = mltMgr.GetStringByID("OfficeAnim_FlashBulb");
                    break;
                case "ooo-emphasis-reveal-underline":
                    animName = mltMgr.GetStringByID("TEXT_TITLE_UNDERLINE");
                    break;
                case "ooo-emphasis-flicker":
                    animName = mltMgr.GetStringByID("OfficeAnim_Flicker");
                    break;
                case "ooo-emphasis-grow-with-color":
                    animName = mltMgr.GetStringByID("OfficeAnim_GrowWithColor");
                    break;
                case "ooo-emphasis-teeter":
                    animName = mltMgr.GetStringByID("OfficeAnim_Teeter");
                    break;
                case "ooo-emphasis-shimmer":
                    animName = mltMgr.GetStringByID("OfficeAnim_Shimmer");
                    break;
                case "ooo-emphasis-wave":
                    animName = mltMgr.GetStringByID("OfficeAnim_Wave");
                    break;
                case "ooo-emphasis-bold-reveal":
                    animName = mltMgr.GetStringByID("OfficeAnim_BoldReveal");
                    break;
                case "ooo-emphasis-blink":
                    animName = mltMgr.GetStringByID("OfficeAnim_Blink");
                    break;
                case "ooo-emphasis-font-size":
                    animName = mltMgr.GetStringByID("WPSAnim_FontSize");
                    break;
                case "ooo-emphasis-font":
                    animName = mltMgr.GetStringByID("WPSAnim_Font");
                    break;
                case "ooo-emphasis-font-style":
                    animName = mltMgr.GetStringByID("WPSAnim_FontStyle");
                    break;
                case "ooo-emphasis-color-over-by-letter":
                    animName = mltMgr.GetStringByID("WPSAnim_ColorOverByLetter");
                    break;
                case "ooo-emphasis-vertical-highlight":
                    animName = mltMgr.GetStringByID("WPSAnim_VerticalHighlight");
                    break;
                case "ooo-emphasis-blast":
                    animName = mltMgr.GetStringByID("WPSAnim_Blast");
                    break;
                case "ooo-emphasis-style-emphasis":
                    animName = mltMgr.GetStringByID("WPSAnim_StyleEmphasis");
                    break;
                // Unknown emphasis ids return null, which triggers the preset-id fallback and its
                // warning.
                default:
                    animName = null;
                    break;
            }

            // An empty string from the localization lookup is handled by the caller in the same
            // way as null.
            return animName;
        }

        /// <summary>
        /// 获取退出动画名称
        /// </summary>
        static string GetExitAnimName(string animPresetId)
        {
            // Fetched once, as in the other tables.
            MultiLanguageManager mltMgr = MultiLanguageManager.Instance;

            string animName;
            // Exact, case-sensitive match on exit ids; many labels reuse the entrance keys, so
            // without the Exit prefix those names would match entrance names.
            switch (animPresetId)
            {
                case "ooo-exit-venetian-blinds":
                    animName = mltMgr.GetStringByID("Animation_Type_Blinds");
                    break;
                case "ooo-exit-wipe":
                    animName = mltMgr.GetStringByID("OfficeAnim_Wipe");
                    break;
                case "ooo-exit-fly-out":
                    animName = mltMgr.GetStringByID("Animation_Type_FlyOut");
                    break;
                case "ooo-exit-box":
                    animName = mltMgr.GetStringByID("Animation_Type_Box");
                    break;
                case "ooo-exit-diagonal-squares":
                    animName = mltMgr.GetStringByID("OfficeAnim_Squares");
                    break;
                case "ooo-exit-diamond":
                    animName = mltMgr.GetStringByID("Animation_Type_Rombo");
                    break;
                case "ooo-exit-wheel":
                    animName = mltMgr.GetStringByID("Animation_Type_Wheel");
                    break;
                case "ooo-exit-split":
                    animName = mltMgr.GetStringByID("OfficeAnim_Split");
                    break;
                case "ooo-exit-checkerboard":
                    animName = mltMgr.GetStringByID("OfficeAnim_Checkerboard");
                    break;
                case "ooo-exit-peek-out":
                    animName = mltMgr.GetStringByID("OfficeAnim_PeekOut");
                    break;
                case "ooo-exit-plus":
                    animName = mltMgr.GetStringByID("OfficeAnim_Plus");
                    break;
                case "ooo-exit-random-bars":
                    animName = mltMgr.GetStringByID("OfficeAnim_RandomBars");
                    break;
                case "ooo-exit-dissolve":
                    animName = mltMgr.GetStringByID("OfficeAnim_DissolveOut");
                    break;
                case "ooo-exit-disappear":
                    animName = mltMgr.GetStringByID("Animation_Type_Exit_Disappear");
                    break;
                case "ooo-exit-wedge":
                    animName = mltMgr.GetStringByID("OfficeAnim_Wedge");
                    break;
                case "ooo-exit-circle":
                    animName = mltMgr.GetStringByID("Animation_Type_CircularEextension");
                    break;
                case "ooo-exit-fade-out":
                    animName = mltMgr.GetStringByID("Animation_Type_Fade_Out");
                    break;
                case "ooo-exit-contract":
                    animName = mltMgr.GetStringByID("OfficeAnim_Contract");
                    break;
                case "ooo-exit-fade-out-and-zoom":
                    animName = mltMgr.GetStringByID("OfficeAnim_Zoom");
                    break;
                case "ooo-exit-boomerang":
                    animName = mltMgr.GetStringByID("Animation_Type_Rotate");
                    break;
                case "ooo-exit-collapse":
                    animName = mltMgr.GetStringByID("OfficeAnim_Collapse");
                    break;
                case "ooo-exit-spin-out":
                    animName = mltMgr.GetStringByID("OfficeAnim_SpinIn");
                    break;
                case "ooo-exit-zoom":
                    animName = mltMgr.GetStringByID("OfficeAnim_BasicZoom");
                    break;
                case "ooo-exit-ascend":
                    animName = mltMgr.GetStringByID("OfficeAnim_Ascend");
                    break;
                case "ooo-exit-stretchy":
                    animName = mltMgr.GetStringByID("OfficeAnim_Stretchy");
                    break;
                case "ooo-exit-turn-and-grow":
                    animName = mltMgr.GetStringByID("OfficeAnim_ShrinkAndTurn");
                    break;
                case "ooo-exit-sink-down":
                    animName = mltMgr.GetStringByID("OfficeAnim_SinkDown");
                    break;
                case "ooo-exit-descend":
                    animName = mltMgr.GetStringByID("OfficeAnim_Descend");
                    break;
                case "ooo-exit-center-revolve":
                    animName = mltMgr.GetStringByID("OfficeAnim_CenterRevolve");
                    break;
                case "ooo-exit-bounce":
                    animName = mltMgr.GetStringByID("OfficeAnim_Bounce");
                    break;
                case "ooo-exit-fade-out-and-swivel":
                    animName = mltMgr.GetStringByID("OfficeAnim_Boomerang");
                    break;
                case "ooo-exit-float":
                    animName = mltMgr.GetStringByID("OfficeAnim_Float");
                    break;
                case "ooo-exit-whip":
                    animName = mltMgr.GetStringByID("OfficeAnim_Whip");
                    break;
                case "ooo-exit-swivel":
                    animName = mltMgr.GetStringByID("OfficeAnim_BasicSwivel");
                    break;
                case "ooo-exit-flip":
                    animName = mltMgr.GetStringByID("OfficeAnim_Flip");
                    break;
                case "ooo-exit-spiral-out":
                    animName = mltMgr.GetStringByID("OfficeAnim_SpiralOut");
                    break;
                case "ooo-exit-pinwheel":
                    animName = mltMgr.GetStringByID("OfficeAnim_Pinwheel");
                    break;
                case "ooo-exit-swish":
                    animName = mltMgr.GetStringByID("OfficeAnim_FallingIn");
                    break;
                case "ooo-exit-curve-down":
                    animName = mltMgr.GetStringByID("OfficeAnim_CurveDown");
                    break;
                case "ooo-exit-movie-credits":
                    animName = mltMgr.GetStringByID("OfficeAnim_Credits");
                    break;
                case "ooo-exit-crawl-out":
                    animName = mltMgr.GetStringByID("WPSAnim_CrawlOut");
                    break;
                case "ooo-exit-flash-once":
                    animName = mltMgr.GetStringByID("WPSAnim_Flash");
                    break;
                case "ooo-exit-ease-out":
                    animName = mltMgr.GetStringByID("WPSAnim_EaseOut");
                    break;
                case "ooo-exit-colored-lettering":
                    animName = mltMgr.GetStringByID("WPSAnim_ColoredLettering");
                    break;
                case "ooo-exit-breaks":
                    animName = mltMgr.GetStringByID("WPSAnim_Breaks");
                    break;
                case "ooo-exit-glide":
                    animName = mltMgr.GetStringByID("WPSAnim_Glide");
                    break;
                case "ooo-exit-sling":
                    animName = mltMgr.GetStringByID("WPSAnim_Sling");
                    break;
                case "ooo-exit-thread":
                    animName = mltMgr.GetStringByID("WPSAnim_Thread");
                    break;
                case "ooo-exit-random":
                    animName = mltMgr.GetStringByID("WPSAnim_Random");
                    break;
                // Unknown exit ids return null so that the caller falls back to the preset id.
                default:
                    animName = null;
                    break;
            }

            // A null result here always produces a fallback name that contains the raw preset id.
            return animName;
        }

        /// <summary>
        /// 获取动作路径名称
        /// </summary>
        static string GetMotionPathAnimName(string animPresetId)
        {
            // Fetched once, as in the other tables.
            MultiLanguageManager mltMgr = MultiLanguageManager.Instance;

            string animName;
            // The octagon and 8-point-star ids map to the same key, so they yield the same name
            // and GetUnsupportedScrollItem merges them into one group. The clover entry shares
            // OfficeAnim_Plus with the entrance and exit plus entries but stays separate through
            // its prefix.
            switch (animPresetId)
            {
                case "ooo-motionpath-octagon":
                    animName = mltMgr.GetStringByID("OfficeAnim_8PointStar");
                    break;
                case "ooo-motionpath-8-point-star":
                    animName = mltMgr.GetStringByID("OfficeAnim_8PointStar");
                    break;
                case "ooo-motionpath-equal-triangle":
                    animName = mltMgr.GetStringByID("OfficeAnim_EqualTriangle");
                    break;
                case "ooo-motionpath-oval":
                    animName = mltMgr.GetStringByID("OfficeAnim_Oval");
                    break;
                case "ooo-motionpath-teardrop":
                    animName = mltMgr.GetStringByID("OfficeAnim_Teardrop");
                    break;
                case "ooo-motionpath-diamond":
                    animName = mltMgr.GetStringByID("OfficeAnim_Diamond");
                    break;
                case "ooo-motionpath-hexagon":
                    animName = mltMgr.GetStringByID("OfficeAnim_Hexagon");
                    break;
                case "ooo-motionpath-6-point-star":
                    animName = mltMgr.GetStringByID("OfficeAnim_6PointStar");
                    break;
                case "ooo-motionpath-parallelogram":
                    animName = mltMgr.GetStringByID("OfficeAnim_Parallelogram");
                    break;
                case "ooo-motionpath-4-point-star":
                    animName = mltMgr.GetStringByID("OfficeAnim_4PointStar");
                    break;
                case "ooo-motionpath-trapezoid":
                    animName = mltMgr.GetStringByID("OfficeAnim_Trapezoid");
                    break;
                case "ooo-motionpath-pentagon":
                    animName = mltMgr.GetStringByID("OfficeAnim_Pentagon");
                    break;
                case "ooo-motionpath-5-point-star":
                    animName = mltMgr.GetStringByID("OfficeAnim_5PointStar");
                    break;
                case "ooo-motionpath-heart":
                    animName = mltMgr.GetStringByID("OfficeAnim_HeartShape");
                    break;
                case "ooo-motionpath-crescent-moon":
                    animName = mltMgr.GetStringByID("OfficeAnim_CrescentMoon");
                    break;
                case "ooo-motionpath-circle":
                    animName = mltMgr.GetStringByID("OfficeAnim_CircleShape");
                    break;
                case "ooo-motionpath-square":
                    animName = mltMgr.GetStringByID("OfficeAnim_SquareShape");
                    break;
                case "ooo-motionpath-right-triangle":
                    animName = mltMgr.GetStringByID("OfficeAnim_RightTriangle");
                    break;
                case "ooo-motionpath-s-curve-1":
                    animName = mltMgr.GetStringByID("OfficeAnim_SCurve1");
                    break;
                case "ooo-motionpath-s-curve-2":
                    animName = mltMgr.GetStringByID("OfficeAnim_SCurve2");
                    break;
                case "ooo-motionpath-wave":
                    animName = mltMgr.GetStringByID("OfficeAnim_Wave");
                    break;
                case "ooo-motionpath-spring":
                    animName = mltMgr.GetStringByID("OfficeAnim_Spring");
                    break;
                case "ooo-motionpath-diagonal-up-right":
                    animName = mltMgr.GetStringByID("OfficeAnim_DiagonalUpRight");
                    break;
                case "ooo-motionpath-diagonal-down-right":
                    animName = mltMgr.GetStringByID("OfficeAnim_DiagonalDownRight");
                    break;
                case "ooo-motionpath-funnel":
                    animName = mltMgr.GetStringByID("OfficeAnim_Funnel");
                    break;
                case "ooo-motionpath-spiral-right":
                    animName = mltMgr.GetStringByID("OfficeAnim_SpiralRight");
                    break;
                case "ooo-motionpath-spiral-left":
                    animName = mltMgr.GetStringByID("OfficeAnim_SpiralLeft");
                    break;
                case "ooo-motionpath-decaying-wave":
                    animName = mltMgr.GetStringByID("OfficeAnim_DecayingWave");
                    break;
                case "ooo-motionpath-zigzag":
                    animName = mltMgr.GetStringByID("OfficeAnim_Zigzag");
                    break;
                case "ooo-motionpath-up":
                    animName = mltMgr.GetStringByID("OfficeAnim_Up");
                    break;
                case "ooo-motionpath-arc-up":
                    animName = mltMgr.GetStringByID("OfficeAnim_ArcUp");
                    break;
                case "ooo-motionpath-turn-up":
                    animName = mltMgr.GetStringByID("OfficeAnim_TurnUp");
                    break;
                case "ooo-motionpath-down":
                    animName = mltMgr.GetStringByID("OfficeAnim_Down");
                    break;
                case "ooo-motionpath-arc-down":
                    animName = mltMgr.GetStringByID("OfficeAnim_ArcDown");
                    break;
                case "ooo-motionpath-stairs-down":
                    animName = mltMgr.GetStringByID("OfficeAnim_StairsDown");
                    break;
                case "ooo-motionpath-turn-down":
                    animName = mltMgr.GetStringByID("OfficeAnim_TurnDown");
                    break;
                case "ooo-motionpath-right":
                    animName = mltMgr.GetStringByID("OfficeAnim_Right");
                    break;
                case "ooo-motionpath-bounce-right":
                    animName = mltMgr.GetStringByID("OfficeAnim_BounceRight");
                    break;
                case "ooo-motionpath-arc-right":
                    animName = mltMgr.GetStringByID("OfficeAnim_ArcRight");
                    break;
                case "ooo-motionpath-turn-up-right":
                    animName = mltMgr.GetStringByID("OfficeAnim_TurnUpRight");
                    break;
                case "ooo-motionpath-curvy-right":
                    animName = mltMgr.GetStringByID("OfficeAnim_CurvyRight");
                    break;
                case "ooo-motionpath-turn-down-right":
                    animName = mltMgr.GetStringByID("OfficeAnim_TurnDownRight");
                    break;
                case "ooo-motionpath-left":
                    animName = mltMgr.GetStringByID("OfficeAnim_Left");
                    break;
                case "ooo-motionpath-bounce-left":
                    animName = mltMgr.GetStringByID("OfficeAnim_BounceLeft");
                    break;
                case "ooo-motionpath-arc-left":
                    animName = mltMgr.GetStringByID("OfficeAnim_ArcLeft");
                    break;
                case "ooo-motionpath-curvy-left":
                    animName = mltMgr.GetStringByID("OfficeAnim_CurvyLeft");
                    break;
                case "ooo-motionpath-heartbeat":
                    animName = mltMgr.GetStringByID("OfficeAnim_Heartbeat");
                    break;
                case "ooo-motionpath-sine-wave":
                    animName = mltMgr.GetStringByID("OfficeAnim_SineWave");
                    break;
                case "ooo-motionpath-vertical-figure-8":
                    animName = mltMgr.GetStringByID("OfficeAnim_VerFigure8");
                    break;
                case "ooo-motionpath-bean":
                    animName = mltMgr.GetStringByID("OfficeAnim_Bean");
                    break;
                case "ooo-motionpath-peanut":
                    animName = mltMgr.GetStringByID("OfficeAnim_Peanut");
                    break;
                case "ooo-motionpath-pointy-star":
                    animName = mltMgr.GetStringByID("OfficeAnim_PointyStar");
                    break;
                case "ooo-motionpath-loop-de-loop":
                    animName = mltMgr.GetStringByID("OfficeAnim_LoopdeLoop");
                    break;
                case "ooo-motionpath-swoosh":
                    animName = mltMgr.GetStringByID("OfficeAnim_Swoosh");
                    break;
                case "ooo-motionpath-inverted-triangle":
                    animName = mltMgr.GetStringByID("OfficeAnim_InvertedTriangle");
                    break;
                case "ooo-motionpath-clover":
                    animName = mltMgr.GetStringByID("OfficeAnim_Plus");
                    break;
                case "ooo-motionpath-figure-8-four":
                    animName = mltMgr.GetStringByID("OfficeAnim_Figure8Four");
                    break;
                case "ooo-motionpath-horizontal-figure-8":
                    animName = mltMgr.GetStringByID("OfficeAnim_HorFigure8");
                    break;
                case "ooo-motionpath-curved-x":
                    animName = mltMgr.GetStringByID("OfficeAnim_CurvedX");
                    break;
                case "ooo-motionpath-curvy-star":
                    animName = mltMgr.GetStringByID("OfficeAnim_CurvyStar");
                    break;
                case "ooo-motionpath-curved-square":
                    animName = mltMgr.GetStringByID("OfficeAnim_CurvedSquare");
                    break;
                case "ooo-motionpath-inverted-square":
                    animName = mltMgr.GetStringByID("OfficeAnim_InvertedSquare");
                    break;
                case "ooo-motionpath-neutron":
                    animName = mltMgr.GetStringByID("OfficeAnim_Neutron");
                    break;
                case "ooo-motionpath-buzz-saw":
                    animName = mltMgr.GetStringByID("WPSAnim_BuzzSaw");
                    break;
                // This case gives a motion path without a preset id the custom path label instead
                // of a fallback to an empty id. A null id does not match this case and goes to
                // default.
                case "": //示例animPresetId为空
                    animName = mltMgr.GetStringByID("OfficeAnim_CustomPath");
                    break;
                // Any other motion path id returns null and falls back to the preset id.
                default:
                    animName = null;
                    break;
            }

            // Returns the localized label, or null when the fallback should apply.
            return animName;
        }

        /// <summary>
        /// Holds the flagged animations set by SetAnimData and read by both query methods. It is
        /// null until SetAnimData runs, and its entries are the same objects the caller holds.
        /// </summary>
        List<UnsupportedAnimation> _animList;
    }
}
