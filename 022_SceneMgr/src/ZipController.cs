/*
 * A MonoBehaviour that starts unzip or compress work through ZipUtil and reports the outcome from
 * Unity's update loop. ZipUtil receives this controller through zipController. Once IsFinished
 * becomes true, Update raises both events one time, passing the load and save success flags.
 */
using UnityEngine;
using CustomTypeInterface;
using AgentSystem;
using ActionSystemShell;
using ZipUtil = Scene.ZipUtil;

namespace SceneMgr
{
    internal class ZipController : MonoBehaviour
    {
        internal bool IsLoadPackageSuccess = false;
        internal bool IsSavePackageSuccess = false;

        internal bool IsFinished = false;

        internal bool IsDestroy = false;

        internal  event UnZipFinishEvent UnZipPackageEvent;
        internal  event CompressFinishEvent CompressPackageEvent;

        private void Start()
        {

        }

        private void Update()
        {
            // IsDestroy latches after the first report, so a later IsFinished raises nothing. Both
            // events fire whichever operation ran, each with its own flag.
            if (IsFinished && !IsDestroy)
            {
                IsDestroy = true;
                IsFinished = false;
                if (UnZipPackageEvent != null)
                {
                    UnZipPackageEvent(IsLoadPackageSuccess);
                }
                if (CompressPackageEvent != null)
                {
                    CompressPackageEvent(IsSavePackageSuccess);
                }
            }
        }

        /// <summary>
        /// 开启异步解压
        /// </summary>
        /// <param name="dir"></param>
        /// <param name="fileName"></param>
        public void StartUnZip(string dir, string fileName)
        {
            // Each call creates its own ZipUtil, all pointing back to this one controller.
            ZipUtil tempZip = new ZipUtil();
            tempZip.zipController = this;
            tempZip.StartUnZipFile(dir, fileName);
        }



        /// <summary>
        /// 开启异步压缩
        /// </summary>
        /// <param name="dir"></param>
        /// <param name="fileName"></param>
        public void StartCompress(string dir, string fileName)
        {
            ZipUtil tempZip = new ZipUtil();
            tempZip.zipController = this;

            tempZip.StartCompress(dir, fileName);
        }
    }

 }
