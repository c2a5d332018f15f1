/*
 * Static helpers for the recorder. They read a page's items and actions, estimate how much
 * transition time a full run adds, and check whether an export-setting dialog is open. The
 * estimate applies the same custom-transition rule that VideoRecorderPagePlayWork uses when it
 * plays transitions, so the two must change together.
 */
using System.Collections.Generic;
using PriviZo.ActionComponent;
using PriviZo.DataProvider.BaseData;
using PriviZo.MediaComponent;
using PriviZo.PPTFile;
using PriviZo.PPTPage;
using PriviZo.PPTSceneModule;
using GalroRo;
using SylaTec;
using PageInstance = PriviZo.PPTPage.PageInstance;

namespace EltaTix
{
    public static class VideoRecorderHelper
    {
        /// <summary>
        /// Returns an empty list, not null, when the file or page is missing. Subclasses of T match
        /// too, because the test is "is T".
        /// </summary>
        public static List<T> GetItemByPageIndex<T>(FileInstance file, int index) where T: BaseInstance
        {
            List<T> items = new List<T>();
            var page = file?.GetPage(index);
            page?.ListItems.ForEach(item =>
            {
                if (item is T)
                {
                    items.Add(item as T);
                }
            });
            return items;
        }
        
        /// <summary>
        /// All three out lists are always created, so on failure callers get empty lists and the
        /// return value is the only sign that the page was missing. The video and audio tests are
        /// separate, so an item matching both types lands in both lists.
        /// </summary>
        public static bool GetItemByPageIndex(FileInstance file, int index, out List<ItemVideo> videos, out List<ItemAudio> audios, out List<ActionData> actionDatas)
        {
            var success = false;
            var page = file?.GetPage(index);
            videos = new List<ItemVideo>();
            audios = new List<ItemAudio>();
            actionDatas = new List<ActionData>();
            if (page != null)
            {
                actionDatas.AddRange(page.Actions);
                foreach (var item in page.ListItems)
                {
                    if (item is ItemVideo)
                    {
                        videos.Add(item as ItemVideo);
                    }

                    if (item is ItemAudio)
                    {
                        audios.Add(item as ItemAudio);
                    }
                }
                success = true;
            }

            return success;
        }
        
        /// <summary>
        /// Adds one duration for each gap between consecutive pages, so N pages give N-1 terms. A
        /// gap uses a custom transition when customized transitions exist and the next page sits on
        /// the following track, wrapping at the track count; with 4 tracks, track 3 leads to track
        /// 0. Example: three pages where only the first gap is custom give 5 + 2.5 = 7.5 with the
        /// defaults. A null next page gives track -1, which never matches, and a null current page
        /// adds nothing.
        /// </summary>
        public static float CalculateTransitionTime(float defaultTransitionTime = 2.5f, float defaultTimelineTime = 5f)
        {
            var transitionTime = 0f;

            var file = FileManager.Instance.CurrentFile;
            if (file != null)
            {
                var customizedCount = SylaTec.SceneTransitionCustomizedDataManager.Instance.GetCustomizedTransitionCount();  
                var maxSceneTrackIndex = SceneTrackManager.Instance.GetSceneTrackCount();
                for (int i = 0; i < file.PageCount - 1; i++)
                {
                    var fromPage = file.GetPage(i);
                    var toTrackIndex = file.GetPage(i + 1)?.TrackIndex ?? -1;
                    if (fromPage != null)
                    {
                        var fromTrackIndex = fromPage.TrackIndex;
                        List<SceneCustomizedTransition> customTransition = null;
                        // When customized transitions exist and the track count is zero, the
                        // modulo throws DivideByZeroException.
                        if (customizedCount > 0 && (fromTrackIndex + 1) % maxSceneTrackIndex == toTrackIndex)
                        {
                            var customizedIndex = (fromTrackIndex + 1) % customizedCount;
                            customTransition = SceneTransitionCustomizedDataManager.Instance.GetCustomizedTransition(customizedIndex);
                        }

                        if (customTransition != null && customTransition.Count > 0)
                        {
                            transitionTime += defaultTimelineTime;
                        }
                        else
                        {
                            transitionTime += defaultTransitionTime;
                        }
                    }
                }
            }
            
            return transitionTime;
        }

        /// <summary>
        /// True when any of the three export-setting dialogs is active.
        /// </summary>
        public static bool CheckVideoRecorderActive()
        {
            return ModuleUIManager.Instance.IsItemActive("DlgExportSettingNormal") ||
                   ModuleUIManager.Instance.IsItemActive("DlgExportSettingInteraction") ||
                   ModuleUIManager.Instance.IsItemActive("DlgExportSetting3DInteraction");
        }
    }
}
