/*
 * Represents one external file as a scene object. SetFilePath fills the data with a path and its
 * name. Create builds the pooled prefab, places it from the data's transform values, and fills in
 * its icon and shortened label. OpenFile launches the file. Create calls
 * ExtendFileDataModule.LoadObjects so that the prefab is in the pool before it is fetched.
 */
using System.Diagnostics;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using PriviZo.DataProvider.BaseData;
using Debug = UnityEngine.Debug;


namespace PriviZo.ExtendFileData
{
    public class ItemExtendFile : BaseInstance
    {
        /// <summary>
        /// The same object as Data, kept with its concrete type so file fields can be read without
        /// casting.
        /// </summary>
        ItemDataExtendFile itemDataExtendFile;

        public ItemExtendFile()
        {
            itemDataExtendFile = new ItemDataExtendFile();
            this.Data = itemDataExtendFile;
        }

        /// <summary>
        /// Stores the caller's data object itself, so later changes through either reference are
        /// shared.
        /// </summary>
        public ItemExtendFile(ItemDataExtendFile data)
        {
            itemDataExtendFile = data;
            this.Data = itemDataExtendFile;
        }

        public override void Create(UnityEngine.GameObject parent, System.Action callback)
        {
            // The prefab is built only on the first Create; later calls go straight to base.Create
            // and the callback.
            if (Root == null)
            {
                // Must run before the pool lookup; if the bundle never loaded, Get returns null.
                ExtendFileDataModule.LoadObjects();
                Root = GameObject.Instantiate<GameObject>(ObjectPool<GameObject>.Get(StringDefine.ITEM_PREFAB));
                if (Root != null)
                {
                    var trans = Root.transform;
                    trans.localPosition = itemDataExtendFile.LocalPosition;
                    trans.localRotation = Quaternion.Euler(itemDataExtendFile.LocalRotation);
                    trans.localScale = itemDataExtendFile.LocalScale;
                    // The prefab must have children named IconImg and FileName that carry a
                    // RawImage and a Text.
                    var iconImg = trans.Find("IconImg").GetComponent<RawImage>();
                    var fileNameTxt = trans.Find("FileName").GetComponent<Text>();
                    var extension = Path.GetExtension(itemDataExtendFile.fileName);
                    if (itemDataExtendFile != null)
                    {
                        // The icon comes from AbsolutePath, so SetFilePath must run before Create;
                        // a missing file gives a null texture.
                        iconImg.texture = FileIconHelper.Instance.GetFileIcon(itemDataExtendFile.AbsolutePath);
                    }
                    fileNameTxt.text = ExtendFileDataModule.OmitFileName(itemDataExtendFile.fileName);
                }
            }
            base.Create(parent, callback);
            // The callback runs after base.Create, whether or not a prefab was built on this call.
            if (callback != null)
                callback();
        }


        /// <summary>
        /// 设置文件路径
        /// </summary>
        public void SetFilePath(string filePath)
        {
            if (!string.IsNullOrEmpty(filePath))
            {
                itemDataExtendFile.AbsolutePath = filePath;
                // fileName is derived from the path, e.g. "C:\docs\report.pdf" gives "report.pdf".
                itemDataExtendFile.fileName = Path.GetFileName(filePath);
            }
            else
            {
                // An empty path is only logged, and the earlier data stays in place.
                Debug.LogError(string.Format("ItemExtendFile SetFilePath filePath is null"));
            }
        }

        /// <summary>
        /// 打开文件
        /// </summary>
        public void OpenFile()
        {
            if (string.IsNullOrEmpty(itemDataExtendFile.AbsolutePath) || !File.Exists(itemDataExtendFile.AbsolutePath))
            {
                Debug.LogError(string.Format("ItemExtendFile OpenFile Not find file {0}", itemDataExtendFile.AbsolutePath));
                return;
            }
            bool isSuccess = false;
            try
            {
                // The first attempt hands the path to the system to open with its associated
                // program, passing fileName as the argument string.
                Process.Start(itemDataExtendFile.AbsolutePath, itemDataExtendFile.fileName);
                isSuccess = true;
            }
            catch (System.Exception e)
            {
                Debug.LogError(e);
            }
            // The fallback runs only when the first start threw.
            if (!isSuccess)
            {
                try
                {
                    Process p = new Process();
                    p.EnableRaisingEvents = false;
                    p.StartInfo.CreateNoWindow = true;
                    p.StartInfo.FileName = "rundll32.exe";
                    // rundll32 calls shell32's OpenAs_RunDLL with the path, which lets the user
                    // pick a program.
                    p.StartInfo.Arguments = string.Format("shell32,OpenAs_RunDLL {0}", itemDataExtendFile.AbsolutePath);
                    Debug.Log(string.Format("start relation process args {0}", p.StartInfo.Arguments));
                    p.Start();


                }
                catch (System.Exception e)
                {
                    Debug.Log(string.Format("start relation process error"));
                    Debug.LogError(e);
                }
            }
        }
    }
}
