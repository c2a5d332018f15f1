/*
 * Dialog where the user picks one or more zip plugin packages and imports them. OnBnChoose fills
 * mZipSelected, lists the file names and enables Confirm. OnBnConfirm hands each package to
 * PluginImportUtil in the editor, or to ImportOfExe in the Windows player, and then closes.
 * ImportOfExe unpacks the zip next to itself and copies changed dlls into Managed/Plugins and
 * other resources into the data folder. It then updates and saves the BlackList loaded in OnEnter.
 * Finish opens the completion dialog when importFinish fires.
 */
using RenleNix.FrameworkAttribute;
using RenleNix.UISystem;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.IO;


namespace DynamicDepend
{
    [UIResource("/3DFramework/DynamicDepend/DlgDynamicDepend")]
    public class DlgDynamicDepend : FrameworkBaseDlg
    {
		const string FILE_DIALOG_TITLE = "选择需要加载的插件";
		
		/// <summary>
		/// Folder the file dialog opens in. It is set to the desktop on the first Choose and kept
		/// for the dialog's lifetime.
		/// </summary>
		string OPEN_PATH;
		
		GameObject mContent;

        /// <summary>
        /// Template row that is cloned once for each chosen file name.
        /// </summary>
        GameObject mTxtZipName;

        Button mBtnChoose;

        Button mBtnConfirm;

        Button mBtnClose;

        /// <summary>
        /// Paths from the last non-empty selection. An empty selection does not clear it, but it
        /// does disable Confirm.
        /// </summary>
        string[] mZipSelected;

        BlackList blackList;

        public override void OnEnter()
        {
            base.OnEnter();

            FrameworkUIBind bind = new FrameworkUIBind(transform);

            mContent = bind.GetGameObject("Content");
            mTxtZipName = bind.GetGameObject("ZipName");
            mBtnChoose = bind.GetComponent<Button>("Choose");
            mBtnConfirm = bind.GetComponent<Button>("Confirm");
            mBtnClose = bind.GetComponent<Button>("Close");
            
            if (mBtnClose)
            {
                mBtnClose.onClick.AddListener(OnBnClose);
            }
            if (mBtnChoose)
            {
                mBtnChoose.onClick.AddListener(OnBnChoose);
            }
            if (mBtnConfirm)
            {
                // Confirm stays disabled until OnBnChoose gets a non-empty selection, so
                // mZipSelected is set before OnBnConfirm runs.
                mBtnConfirm.interactable = false;
                mBtnConfirm.onClick.AddListener(OnBnConfirm);
            }
            if (blackList == null)
            {
                blackList = new BlackList();
            }
            // ImportOfExe later edits and saves this loaded record. A failed load is not checked
            // here.
            blackList.LoadConfigFile();
        }

        public void OnBnConfirm()
        {
            // The handler is added on every confirm, with no matching removal.
            PluginImportUtil.importFinish += Finish;
            foreach (string zipPath in mZipSelected)
            {
                if (string.IsNullOrEmpty(zipPath))
                {
                    continue;
                }

                string realZipPath = zipPath.Replace("\\", "/");
                // Other platforms skip the import, but the window still closes.
                if (Application.isEditor)
                {
                    PluginImportUtil.Import(realZipPath);
                }
                else if (Application.platform == RuntimePlatform.WindowsPlayer)
                {
                    ImportOfExe(realZipPath);
                }
            }
            FrameworkUIManager.GetInstance().CloseWnd<DlgDynamicDepend>();
        }


        /// <summary>
        /// 制作可独立依赖Dll时的外部包导入方式
        /// </summary>
        /// <param name="zipPath"></param>
        void ImportOfExe(string zipPath)
        {
			// Must match the directory part of paths returned by GetDllPathFromOrigin, as compared
			// below.
			string importPath = "Managed/Plugins/";
			
            if (string.IsNullOrEmpty(zipPath) || !zipPath.EndsWith(".zip"))
            {
                Debug.Log("不是正确的压缩包");
                return;
            }

            //压缩包中Plugins地址
            string pluginsPackPath = zipPath.Remove(zipPath.Length - 4);
            int index = pluginsPackPath.LastIndexOf("/", StringComparison.Ordinal);
            if (index < 0)
            {
                return;
            }
            // For C:/x/Pack.zip, dropping the four-character extension gives C:/x/Pack, so
            // parentPath is C:/x and fileName is Pack. rootPath is then C:/x/Pack again, and the
            // package's top folder is expected at C:/x/Pack/Pack.
            string parentPath = pluginsPackPath.Substring(0, index);
            string fileName = pluginsPackPath.Remove(0, index + 1);
            string rootPath = parentPath + "/" + fileName;

            // An existing folder with that name is treated as already unpacked, so the zip is
            // decompressed only on the first import.
            if (!Directory.Exists(rootPath))
            {
                lzip.decompress_File(zipPath, rootPath, new int[1], null);
            }

            PluginImportCompare comparerDialog = new PluginImportCompare(rootPath + "/" + fileName);

            comparerDialog.Init(Application.dataPath + "/Managed", rootPath);
            //导入包中与Plugins中不一致的dll
            List<string> listDiffDll = comparerDialog.CopyDifferentDll(importPath, false);
            //导入包中除Plugins之外的所有资源
            comparerDialog.CopyResToDestinationExceptPlugins(rootPath + "/" + fileName, Application.dataPath, "Plugins", false);
            //重写黑名单
            foreach (string name in comparerDialog.comonDllName)
            {
                string dllPathFromOrigin = comparerDialog.GetDllPathFromOrigin(name);
                if (!string.IsNullOrEmpty(dllPathFromOrigin))
                {
                    int lastSlashIndex = dllPathFromOrigin.LastIndexOf("/", StringComparison.Ordinal);
                    if (lastSlashIndex >= 0)
                    {
                        // Only common dlls whose source lies directly under Managed/Plugins/ are
                        // overwritten and recorded. For Managed/Plugins/Foo.dll, the part before
                        // the name equals the import path exactly.
                        if (dllPathFromOrigin.Remove(lastSlashIndex + 1).Equals(importPath))
                        {
                            comparerDialog.OverlayDll(name, importPath, false);
                            blackList.ModifyPlugins(Application.dataPath + "/" + importPath + name, name);
                        }
                    }
                }
            }
            //删除压缩解压文件
            comparerDialog.DeleteImportPluginFile();

            // ModifyPlugins reads the copy under the data folder, so recording still works after
            // the unpacked files are deleted.
            foreach (string name in listDiffDll)
            {
                blackList.ModifyPlugins(Application.dataPath + "/" + importPath + name, name);
            }
            // Nothing reaches disk until this single save, after all dlls are processed.
            blackList.SaveConfig();
        }

        public void Finish()
        {
            FrameworkUIManager.GetInstance().OpenWnd<DlgCommonTip>(false);
        }

        public void OnBnChoose()
        {
			if(OPEN_PATH==null)
			{
				OPEN_PATH = Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
			}
            // Returns the chosen paths, or null or empty when nothing is picked; both cases are
            // handled below. The filter limits choices to zip files.
            string[] file = OpenFileDialog.ShowOpenFileDialog(FILE_DIALOG_TITLE, OPEN_PATH, GeneratePersonalRepFileFilter(),false,true);

            //清除此前选择文件
            for (int i = mContent.transform.childCount - 1; i >= 0; i--)
            {
                // Children are walked from the end so indices stay valid. Destroy takes effect at
                // frame end, so the old rows disappear after this call.
                Transform child = mContent.transform.GetChild(i);
                if (child)
                {
                    Destroy(child.gameObject);
                }
            }

            if (file == null || file.Length == 0)
            {
                mBtnConfirm.interactable = false;
                return;
            }

            mZipSelected = file;

            foreach (string zip in file)
            {
                GameObject go = GameObject.Instantiate(mTxtZipName);

                if (go)
                {
                    go.SetActive(true);
                    go.transform.SetParent(mContent.transform);
                    go.transform.localScale = Vector3.one;
                    Text tx = go.GetComponent<Text>();
                    if (tx == null)
                    {
                        continue;
                    }
                    string realPath = zip.Replace("\\", "/");
                    // Paths are first normalized to forward slashes so the last slash splits off
                    // the file name. For example, C:/x/Pack.zip is shown as Pack.zip;
                    int index = realPath.LastIndexOf("/");

                    if (index < 0)
                    {
                        continue;
                    }
                    //截去路径，只保留文件名
                    tx.text = realPath.Substring(index + 1, realPath.Length - index - 1) + ";";
                }
            }
            mBtnConfirm.interactable = true;
        }

        string GeneratePersonalRepFileFilter()
        {
			// Win32 filter format: a description and a pattern, each ended by a null character.
			return string.Format("{0} (*.zip)\0*.zip\0", "第三方插件包");
        }

        public void OnBnClose()
        {
            FrameworkUIManager.GetInstance().CloseWnd<DlgDynamicDepend>();
        }

    }


}
