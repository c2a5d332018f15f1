/*
 * Shows how many files the file manager holds and toggles a context menu that lists them. Awake
 * reads the current count, and the same refresh runs again in each file manager event handler.
 * Each refresh writes the number into the child label and hides the whole object unless at least
 * two files are open. The handlers stay subscribed while the object is hidden, so a later event
 * can show it again. A click opens a menu of every file, placed at the button's bottom-left
 * corner, or closes that menu if it is already open.
 */
using System.Collections.Generic;
using GalroRo;
using SylaTec;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    class FilesCountUI : MonoBehaviour
    {
        /// <summary>
        /// Label under the child "Count". It is set in Awake before any handler subscribes, so
        /// every handler can use it.
        /// </summary>
        Text textCount = null;

        void Awake()
        {
            Button bt = GetComponent<Button>();
            bt.onClick.AddListener(OnFilesCountClick);

            textCount = transform.Find("Count").GetComponent<Text>();

            textCount.text = FileManager.Instance.FileCount.ToString();
            // One file or none hides the indicator. For example, a count of 2 shows "2", and a
            // count of 1 hides it.
            if (FileManager.Instance.FileCount > 1)
            {
                gameObject.SetActive(true);
            }
            else
            {
                gameObject.SetActive(false);
            }

            // Subscribing only after textCount is found keeps a handler from running before the
            // label exists.
            FileManager.Instance.OnFileCloseCompeleted += Instance_OnFileCloseCompeleted;
            FileManager.Instance.OnFileCreateCompeleted += Instance_OnFileCreateCompeleted;
            FileManager.Instance.OnFileOpenStart += Instance_OnFileOpenStart;
            FileManager.Instance.OnFileOpenCancel += Instance_OnFileOpenCancel;
            FileManager.Instance.OnFileOpenCompeleted += Instance_OnFileOpenCompeleted;
        }

        /// <summary>
        /// Unsubscribes from the singleton so that it no longer holds this destroyed component and
        /// never calls its handlers.
        /// </summary>
        void OnDestroy()
        {
            FileManager.Instance.OnFileCloseCompeleted -= Instance_OnFileCloseCompeleted;
            FileManager.Instance.OnFileCreateCompeleted -= Instance_OnFileCreateCompeleted;
            FileManager.Instance.OnFileOpenStart -= Instance_OnFileOpenStart;
            FileManager.Instance.OnFileOpenCancel -= Instance_OnFileOpenCancel;
            FileManager.Instance.OnFileOpenCompeleted -= Instance_OnFileOpenCompeleted;
        }

        /// <summary>
        /// All five handlers run the same refresh as Awake, reading the count again when the event
        /// fires rather than using the event arguments.
        /// </summary>
        void Instance_OnFileCloseCompeleted(object sender, FileCloseEventArgs e)
        {
            textCount.text = FileManager.Instance.FileCount.ToString();
            if (FileManager.Instance.FileCount > 1)
            {
                gameObject.SetActive(true);
            }
            else
            {
                gameObject.SetActive(false);
            }
        }

        void Instance_OnFileCreateCompeleted(object sender, FileCreateEventArgs e)
        {
            textCount.text = FileManager.Instance.FileCount.ToString();
            if (FileManager.Instance.FileCount > 1)
            {
                gameObject.SetActive(true);
            }
            else
            {
                gameObject.SetActive(false);
            }
        }

        void Instance_OnFileOpenStart(object sender, FileOpenStartEventArgs e)
        {
            textCount.text = FileManager.Instance.FileCount.ToString();
            if (FileManager.Instance.FileCount > 1)
            {
                gameObject.SetActive(true);
            }
            else
            {
                gameObject.SetActive(false);
            }
        }

        void Instance_OnFileOpenCancel(object sender, FileOpenCancelEventArgs e)
        {
            textCount.text = FileManager.Instance.FileCount.ToString();
            if (FileManager.Instance.FileCount > 1)
            {
                gameObject.SetActive(true);
            }
            else
            {
                gameObject.SetActive(false);
            }
        }

        void Instance_OnFileOpenCompeleted(object sender, FileOpenedEventArgs e)
        {
            textCount.text = FileManager.Instance.FileCount.ToString();
            if (FileManager.Instance.FileCount > 1)
            {
                gameObject.SetActive(true);
            }
            else
            {
                gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Works as a toggle: one click opens the file menu and the next closes it.
        /// </summary>
        void OnFilesCountClick()
        {
            // With no files, the click does nothing.
            if (FileManager.Instance.FileCount > 0)
            {
                DlgContextMenu contextMenu = UIManager.Instance.GetExistDlg<DlgContextMenu>();

                if (contextMenu != null)
                {
                    UIManager.Instance.Close(contextMenu);
                }
                else
                {
                    contextMenu = UIManager.Instance.Open<DlgContextMenu>();
                    List<MenuElement> menuElements = new List<MenuElement>();
                    // Adds one menu item per file, in the file manager's index order.
                    for (int i = 0; i < FileManager.Instance.FileCount; ++i)
                    {
                        PriviZo.PPTFile.FileInstance file = FileManager.Instance.GetFile(i);
                        MenuItemFile menuItemFile = new MenuItemFile(file);
                        menuElements.Add(menuItemFile);
                    }
                    contextMenu.CreateMenu(menuElements, false);
                    // GetWorldCorners fills bottom-left, top-left, top-right and bottom-right in
                    // that order, so v[0] is the button's bottom-left corner, which is then turned
                    // into a screen point through the UI camera.
                    Vector3[] v = new Vector3[4];
                    (transform as RectTransform).GetWorldCorners(v);
                    var pos = RectTransformUtility.WorldToScreenPoint(CameraManager.UICamera, v[0]);
                    contextMenu.SetPosition(pos);
                }

            }
        }
    }
}
