/*
 * Dialog asking how to handle a file whose name matches an existing one, offering skip, skip all,
 * cover and cover all. The caller assigns the four Action fields, and each button only invokes its
 * action. An action left null therefore makes its button throw a NullReferenceException. The
 * dialog does not close itself, so any follow-up, including closing, is up to those callbacks.
 */
using RenleNix.FrameworkAttribute;
using RenleNix.UISystem;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace DynamicDepend
{
    [UIResource("/3DFramework/DynamicDepend/DlgFileManagerTip")]
    class DlgFileManagerTip : FrameworkBaseDlg
    {
        /// <summary>
        /// Read in OnEnter, so whatever value is assigned before the dialog opens is the text
        /// shown.
        /// </summary>
        public static string CONTENT_TIP = "出现同名文件,请选择处理方式";

        public Action Skip;

        public Action SkipAll;

        public Action Cover;

        public Action CoverAll;


        Button mBtnSkip;

        Button mBtnSkipAll;

        Button mBtnCover;

        Button mBtnCoverAll;

        public Text mTxtContent;

        public override void OnEnter()
        {
            base.OnEnter();
            FrameworkUIBind bind = new FrameworkUIBind(transform);

            mTxtContent = bind.GetComponent<Text>("Content");
            mBtnCover = bind.GetComponent<Button>("Cover");
            mBtnCoverAll = bind.GetComponent<Button>("CoverAll");
            mBtnSkip = bind.GetComponent<Button>("Skip");
            mBtnSkipAll = bind.GetComponent<Button>("SkipAll");

            if (mTxtContent)
            {
                mTxtContent.text = CONTENT_TIP;
            }

            if (mBtnSkipAll)
            {
                mBtnSkipAll.onClick.AddListener(OnBtnSkipAll);
            }

            if (mBtnSkip)
            {
                mBtnSkip.onClick.AddListener(OnBtnSkip);
            }

            if (mBtnCover)
            {
                mBtnCover.onClick.AddListener(OnBtnCover);
            }
            if (mBtnCoverAll)
            {
                mBtnCoverAll.onClick.AddListener(OnBtnCoverAll);
            }

        }

        public void OnBtnSkip()
        {
            Skip();
        }

        public void OnBtnSkipAll()
        {
            SkipAll();
        }

        public void OnBtnCover()
        {
            Cover();
        }

        public void OnBtnCoverAll()
        {
            CoverAll();
        }


    }
}
