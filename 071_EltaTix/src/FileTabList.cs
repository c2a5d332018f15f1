/*
 * Keeps a horizontal strip of file tabs in step with FileManager. Awake hides the "FileTab" child
 * used as a template, subscribes to the file open, create and switch events, and builds tabs for
 * the files already known and for paths still opening. Each tab is a clone of the template with a
 * FileTab component added. A switch event marks the tab matching the current file as checked and
 * all other tabs as unchecked. AdaptSize receives a maximum width, runs again whenever the
 * children change, shrinks the strip to fit its tabs and shares the inner width among them.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using GalroRo;
using SylaTec;
using PriviZo.Statistic;
using PriviZo.PPTFile;
using ND3DPPTCommon;
using PriviZo.PPTSceneModule;

namespace EltaTix
{
    internal class FileTabList : MonoBehaviour
    {
        /// <summary>
        /// The hidden template stays a child of this transform. That is why the child counts below
        /// need more than one child before any tab exists.
        /// </summary>
        UnityEngine.Transform transTemplate = null;
        
        /// <summary>
        /// Counts create-completed events. The first file keeps its name, and later ones get the
        /// running number appended.
        /// </summary>
        int createFileIndex = 0;
        
        void Awake()
        {
            recTrans = transform as RectTransform;
            recTransParent = transform.parent as RectTransform;
            horizontalLayoutGroup = transform.GetComponent<HorizontalLayoutGroup>();
            transTemplate = transform.Find("FileTab");
            // The template is hidden so it never shows as a tab. Clones are switched back on in
            // CreateFileTab.
            transTemplate.gameObject.SetActive(false);
            
            // OnDestroy removes these handlers using new delegates that point to the same methods
            // on this object. Delegates with the same method and target compare equal, so those
            // removals detach the handlers added here.
            FileManager.Instance.OnFileCreateStart += new EventHandler<EventArgs>(Instance_OnFileCreateStart);
            FileManager.Instance.OnFileCreateCompeleted += new EventHandler<FileCreateEventArgs>(Instance_OnFileCreateCompeleted);
            FileManager.Instance.OnFileOpenStart += new EventHandler<FileOpenStartEventArgs>(Instance_OnFileOpenStart);
            FileManager.Instance.OnFileSwitchCompeleted += new EventHandler<FileSwitchEventArgs>(Instance_OnFileSwitchCompeleted);
            
            InitFileTabs();
        }
        
        void OnDestroy()
        {
            FileManager.Instance.OnFileCreateStart -= new EventHandler<EventArgs>(Instance_OnFileCreateStart);
            FileManager.Instance.OnFileCreateCompeleted -= new EventHandler<FileCreateEventArgs>(Instance_OnFileCreateCompeleted);
            FileManager.Instance.OnFileOpenStart -= new EventHandler<FileOpenStartEventArgs>(Instance_OnFileOpenStart);
            FileManager.Instance.OnFileSwitchCompeleted -= new EventHandler<FileSwitchEventArgs>(Instance_OnFileSwitchCompeleted);
        }
        
        /// <summary>
        /// Unity calls this whenever a tab is added or removed. Each tab's progress state is
        /// refreshed, and the last maximum width is applied again.
        /// </summary>
        void OnTransformChildrenChanged()
        {
            int count = transform.childCount;
            if (count > 1)
            {
                for (int i = 0; i < count; i++)
                {
                    var fileTab = transform.GetChild(i).GetComponent<EltaTix.FileTab>();
                    if (fileTab != null)
                    {
                        fileTab.RefreshSliderProgressState();
                    }
                }
            }
            // Uses the width from the last AdaptSize call. It is 0 until the owner calls
            // AdaptSize, and then nothing is resized.
            AdaptSize(fileTabListMaxSize);
        }
        
        void InitFileTabs()
        {
            // Tabs for files already held by FileManager are created first, in FileManager order,
            // and the opening placeholders follow.
            if (FileManager.Instance.FileCount > 0)
            {
                for (int i = 0; i < FileManager.Instance.FileCount; i++)
                {
                    var record = FileManager.Instance.GetFile(i);
                    if (record != null)
                    {
                        var fileTab = CreateFileTab();
                        if (fileTab != null)
                        {
                            fileTab.SetFile(record);
                        }
                    }
                }
            }
            else
            {
                
            }
            //初始化 打开中的
            var list = FileOpeningCache.Instance.GetOpeningFile();
            if (list != null && list.Count > 0)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    string filePath = list[i];
                    var record = PPTFileRecord.Instance.GetFile(filePath);
                    // Only opening paths that PPTFileRecord has no record for get a placeholder
                    // tab. The tab's title is the file name without its extension, so
                    // "lessons/Plan.ppt" becomes "Plan", and its progress starts at 0.
                    if (record == null)
                    {
                        var fileTab = CreateFileTab();
                        if (fileTab != null)
                        {
                            fileTab.SetFilePath(filePath);
                            var fileTitle = Path.GetFileNameWithoutExtension(filePath);
                            fileTab.SetTabTitle(fileTitle);
                            fileTab.SetProgress(true, 0);
                        }
                    }
                }
            }
        }
        
        FileTab CreateFileTab()
        {
            FileTab fileTab = null;
            // Returns null when there is no template, and every caller checks for that.
            if (transTemplate != null)
            {
                var obj = GameObject.Instantiate(transTemplate.gameObject) as GameObject;
                if (obj != null)
                {
                    obj.SetActive(true);
                    fileTab = obj.transform.AddComponent<FileTab>();
                    // SetParent keeps the world transform here, so scale, rotation and position
                    // are reset to local defaults right after.
                    obj.transform.SetParent(this.transform);
                    obj.transform.localScale = Vector3.one;
                    obj.transform.localRotation = Quaternion.Euler(Vector3.zero);
                    obj.transform.localPosition = UnityEngine.Vector3.zero;
                }
            }
            return fileTab;
        }
        
        /// <summary>
        /// A tab appears as soon as opening starts, with progress at 0. The record is attached only
        /// if the event already carries one.
        /// </summary>
        void Instance_OnFileOpenStart(object sender, FileOpenStartEventArgs e)
        {
            if (e != null && !string.IsNullOrEmpty(e.FilePath))
            {
                var fileTab = CreateFileTab();
                if (fileTab != null)
                {
                    if (e.File != null)
                    {
                        fileTab.SetFile(e.File);
                    }
                    fileTab.SetFilePath(e.FilePath);
                    var fileTitle = Path.GetFileNameWithoutExtension(e.FilePath);
                    fileTab.SetTabTitle(fileTitle);
                    fileTab.SetProgress(true, 0);
                }
            }
        }
        
        void Instance_OnFileCreateStart(object sender, EventArgs e)
        {
            
        }
        
        void Instance_OnFileCreateCompeleted(object sender, FileCreateEventArgs e)
        {
            if (e.File != null)
            {
                #region 复制的修改名称
                // The name is changed on the event's record itself before the tab is built. For
                // example, for a file named "Doc", the first create keeps "Doc" and sets the count
                // to 1, the second gives "Doc（1）", and the third gives "Doc（2）".
                if(createFileIndex>0)
                {
                    e.File.FileName = string.Format("{0}（{1}）", e.File.FileName, createFileIndex++);
                }
                else
                {
                    createFileIndex++;
                }
                #endregion
                //新建或打开
                var fileTab = CreateFileTab();
                if (fileTab != null)
                {
                    fileTab.SetFile(e.File);
                }
            }
        }
        
        void Instance_OnFileSwitchCompeleted(object sender, FileSwitchEventArgs e)
        {
            // Any exception raised while updating the tabs is logged through LogHelper and not
            // passed back to the event source.
            try
            {
                //切换文件
                if (e != null && e.CurrentFile != null)
                {
                    if (transform != null)
                    {
                        int count = transform.childCount;
                        // More than one child means the template plus at least one tab.
                        if (count > 1)
                        {
                            for (int i = 0; i < count; i++)
                            {
                                var fileTab = transform.GetChild(i).GetComponent<FileTab>();
                                if (fileTab != null)
                                {
                                    if (fileTab.CheckSameFile(e.CurrentFile))
                                    {
                                        fileTab.SetTabCheckState(true);
                                    }
                                    else
                                    {
                                        fileTab.SetTabCheckState(false);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogError(ex,"");
            }
        }
        
        RectTransform recTrans = null;
        RectTransform recTransParent = null;
        HorizontalLayoutGroup horizontalLayoutGroup = null;
        /// <summary>
        /// The last maximum width given to AdaptSize. Zero or less makes AdaptSize do nothing.
        /// </summary>
        float fileTabListMaxSize = 0;
        
        /// <summary>
        /// Worked example with ScaleRatio 1, three tabs plus the template (count 4) and padding 10
        /// on each side: currentWidth = 3 * 188 + 20 = 584. With a maximum of 1000 the strip
        /// becomes 584 wide and each tab (584 - 20) / 3 = 188. With a maximum of 400 the strip
        /// stays 400 wide and each tab gets about 126.7.
        /// </summary>
        internal void AdaptSize(float fileTabListMaxSize)
        {
            this.fileTabListMaxSize = fileTabListMaxSize;
            
            if (fileTabListMaxSize > 0)
            {
                float width = fileTabListMaxSize;
                int count = transform.childCount;
                float currentWidth = 0;
                int scaleFactory = ScreenResolutionHelper.ScaleRatio;
                if (count > 1)
                {
                    #region 计算大小
                    for (int i = 0; i < count; i++)
                    {
                        var fileTab = transform.GetChild(i).GetComponent<FileTab>();
                        if (fileTab != null)
                        {
                            // Each tab wants 188 units times the integer screen scale ratio.
                            // Children without a FileTab, such as the template, add nothing.
                            currentWidth += 188f*scaleFactory;
                        }
                    }
                    currentWidth += horizontalLayoutGroup.padding.left + horizontalLayoutGroup.padding.right;
                    #endregion
                    
                }
                //更新容器大小
                if (currentWidth < fileTabListMaxSize)
                {
                    width = currentWidth;
                }
                // The size is set and the layout rebuilt only when the width actually changes.
                // Rebuilding this strip and its parent immediately makes the new width apply in
                // the same frame.
                if (width != recTrans.rect.width)
                {
                    recTrans.sizeDelta = new UnityEngine.Vector2(width, recTrans.sizeDelta.y);
                    LayoutRebuilder.ForceRebuildLayoutImmediate(recTrans as RectTransform);
                    LayoutRebuilder.ForceRebuildLayoutImmediate(transform.parent as RectTransform);
                }
                if (count > 1)
                {
                    // Divided by count - 1 because the template is one of the children but takes
                    // no share. When a layout group exists, the horizontal padding is removed
                    // first.
                    float size = width / (count - 1);
                    //计算子大小
                    if (horizontalLayoutGroup != null)
                    {
                        size = (width - horizontalLayoutGroup.padding.left - horizontalLayoutGroup.padding.right) / (count - 1);
                    }
                    for (int i = 0; i < count; i++)
                    {
                        var fileTab = transform.GetChild(i).GetComponent<FileTab>();
                        if (fileTab != null)
                        {
                            fileTab.AdaptSize(size);
                        }
                    }
                }
            }
        }
    }
}
