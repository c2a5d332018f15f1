/*
 * Works out a capture size and a camera description for pages, scene tracks, media covers and UI
 * objects, then passes them to SnapshotManager. The capture can be queued, immediate, delayed or
 * synchronous, and the synchronous form returns a Texture2D. The size comes from onGetSanpshotSize
 * when it is set, otherwise from CalcSnapShotSize, which halves the screen size toward the
 * 1024/512 bounds; the full-screen variants use the screen size unchanged. Camera settings copy
 * the main camera, with the position taken from a scene track's camera pose when one exists. The
 * culling mask is built from the static mainCameraCullingMaskBuffer, and excluded layers are
 * stripped.
 */
using PriviZo.PPTPage;
using PriviZo.Snapshot;
using UnityEngine;
using PriviZo.PPTSceneModule;

namespace SylaTec
{
    public static class SnapshotHandler
    {
        /// <summary>
        /// When onGetSanpshotSize is set, its out values replace the screen size entirely and
        /// CalcSnapShotSize is skipped.
        /// </summary>
        public delegate void SnapshotSizeAction(out int width, out int height);
        public static SnapshotSizeAction onGetSanpshotSize;

        /// <summary>
        /// Built only by OR-ing in the main camera's mask and each CullingMaskCameras mask. Nothing
        /// in this class clears it, so a layer seen once stays in the masks of later snapshots.
        /// </summary>
        public static int mainCameraCullingMaskBuffer = 0;
        private const int SnapShotMaxSide = 1024;
        private const int SnapShotMinSide = 512;

        /// <summary>
        /// Does nothing when the page or its Root is null. Otherwise it queues a capture of
        /// page.Root at the callback size or the reduced screen size.
        /// </summary>
        public static void SnapshotPage(PageInstance page)
        {
            if (page != null && page.Root != null)
            {
                int screenWidth = Screen.width;
                int screenHeight = Screen.height;
                if (onGetSanpshotSize == null)
                {
                    CalcSnapShotSize(ref screenWidth, ref screenHeight);
                }
                else
                {
                    onGetSanpshotSize.Invoke(out screenWidth, out screenHeight);
                }

                CameraInfo info = GetPageCameraInfo(page);

                SnapshotManager.Instance.SnapshotGameObject(page.Root, info, screenWidth, screenHeight);
            }
        }

        /// <summary>
        /// Always uses the full Screen size and ignores onGetSanpshotSize.
        /// </summary>
        public static void SnapshotPageFullScreen(PageInstance page)
        {
            if (page != null && page.Root != null)
            {
                int screenWidth = Screen.width;
                int screenHeight = Screen.height;

                CameraInfo info = GetPageCameraInfo(page);

                SnapshotManager.Instance.SnapshotGameObject(page.Root, info, screenWidth, screenHeight);
            }
        }

        public static void SnapshotMediaFullScreen(PageInstance page)
        {
            if (page != null && page.Root != null)
            {
                int screenWidth = Screen.width;
                int screenHeight = Screen.height;

                // Passing a null track selects the main camera's pose rather than the page's track
                // camera.
                CameraInfo info = GetTrackCameraInfo(null);

                // 截视频封面中 去掉nosnapshot LayerId.NoSnapshot
                info.cullingMask = info.cullingMask & ~(1 << LayerId.NoSnapshotLayer);

                SnapshotManager.Instance.SnapshotGameObject(page.Root, info, screenWidth, screenHeight);
            }
        }

        /// <summary>
        /// Zero width or height becomes the screen size and is then reduced by CalcSnapShotSize.
        /// For example, 0×0 on a 1920×1080 screen gives 960×540. onGetSanpshotSize is not
        /// consulted. Returns null when the page or its Root is missing.
        /// </summary>
        public static Texture2D SynSnapshotPage(PageInstance page, int width = 0, int height = 0)
        {
            if (page != null && page.Root != null)
            {
                CalcSnapShotSize(ref width, ref height);

                CameraInfo info = GetPageCameraInfo(page);

                return SnapshotManager.Instance.SynSnapshotGameObject(page.Root, info, width, height, true);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Like SynSnapshotPage, but only zero dimensions are replaced by the screen size, and no
        /// halving is applied.
        /// </summary>
        public static Texture2D SynSnapshotPageByUnmodifiedSize(PageInstance page, int width = 0, int height = 0)
        {
            if (page != null && page.Root != null)
            {
                CalcUnmodifiedSnapShotSize(ref width, ref height);

                CameraInfo info = GetPageCameraInfo(page);

                return SnapshotManager.Instance.SynSnapshotGameObject(page.Root, info, width, height, true);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// With isUseScreenSize true, the full screen size is kept and both the callback and the
        /// reduction are skipped.
        /// </summary>
        public static void SnapshotPageImmediately(PageInstance page, bool isUseScreenSize = false)
        {
            if (page != null && page.Root != null)
            {
                int screenWidth = Screen.width;
                int screenHeight = Screen.height;
                if (!isUseScreenSize)
                {
                    if (onGetSanpshotSize == null)
                    {
                        CalcSnapShotSize(ref screenWidth, ref screenHeight);
                    }
                    else
                    {
                        onGetSanpshotSize.Invoke(out screenWidth, out screenHeight);
                    }
                }

                CameraInfo info = GetPageCameraInfo(page);

                SnapshotManager.Instance.SnapshotGameObjectImmediately(page.Root, info, screenWidth, screenHeight);
            }
        }

        /// <summary>
        /// Renders the UI camera into a temporary render texture with a 24-bit depth buffer, then
        /// reads it back into an RGB24 texture with no alpha channel. Returns null when snapshotObj
        /// is null.
        /// </summary>
        public static Texture2D SnapshotUIImmediately(GameObject snapshotObj, bool isUseScreenSize = false)
        {
            Texture2D tex = null;

            if (snapshotObj != null)
            {
                int screenWidth = Screen.width;
                int screenHeight = Screen.height;
                if (!isUseScreenSize)
                {
                    if (onGetSanpshotSize == null)
                    {
                        CalcSnapShotSize(ref screenWidth, ref screenHeight);
                    }
                    else
                    {
                        onGetSanpshotSize.Invoke(out screenWidth, out screenHeight);
                    }
                }

                if (snapshotObj != null)
                {
                    // The object is shown for the render if it was hidden, and its previous
                    // activeSelf is restored after the readback.
                    bool isObjActiveState = snapshotObj.activeSelf;
                    if(!isObjActiveState)
                    {
                        snapshotObj.SetActive(true);
                    }
                    Camera uiCamera = CameraManager.UICamera;
                    // The render texture is released and destroyed after the readback. The UI
                    // camera's target and RenderTexture.active are reset after the readback.
                    var renderTexture = new RenderTexture(screenWidth, screenHeight, 24);
                    uiCamera.targetTexture = renderTexture;
                    uiCamera.pixelRect = new Rect(0, 0, screenWidth, screenHeight);
                    uiCamera.Render();

                    // ReadPixels reads from RenderTexture.active, so that must be set to the
                    // render texture before the read.
                    RenderTexture.active = renderTexture;
                    tex = new Texture2D(screenWidth, screenHeight, TextureFormat.RGB24, false);
                    tex.ReadPixels(new Rect(0, 0, screenWidth, screenHeight), 0, 0);
                    tex.Apply();

                    RenderTexture.active = null;
                    uiCamera.targetTexture = null;
                    renderTexture.Release();
                    UnityEngine.Object.Destroy(renderTexture);
                    snapshotObj.SetActive(isObjActiveState);
                }
            }

            return tex;
        }

        /// <summary>
        /// The size is chosen as in SnapshotPageImmediately, and delayTime is forwarded unchanged
        /// to SnapshotManager.
        /// </summary>
        public static void SnapshotPageDelay(PageInstance page, float delayTime, bool isUseScreenSize = false)
        {
            if (page != null && page.Root != null)
            {
                int screenWidth = Screen.width;
                int screenHeight = Screen.height;
                if (!isUseScreenSize)
                {
                    if (onGetSanpshotSize == null)
                    {
                        CalcSnapShotSize(ref screenWidth, ref screenHeight);
                    }
                    else
                    {
                        onGetSanpshotSize.Invoke(out screenWidth, out screenHeight);
                    }
                }

                CameraInfo info = GetPageCameraInfo(page);

                SnapshotManager.Instance.SnapshotGameObjectDelay(page.Root, delayTime, info, screenWidth, screenHeight);
            }
        }

        public static void SnapshotCancel(PageInstance page)
        {
            if (page != null && page.Root != null)
            {
                SnapshotManager.Instance.StopCaptureSnapshot(page.Root);
            }
        }

        /// <summary>
        /// Both sizes start at 0, so CalcSnapShotSize substitutes the screen size before reducing
        /// it. If no track matches the index, the null track makes the main camera's pose the one
        /// used.
        /// </summary>
        public static void SnapshotTrack(int index, object target)
        {
            int screenWidth = 0;
            int screenHeight = 0;

			if (onGetSanpshotSize == null)
            {
                CalcSnapShotSize(ref screenWidth, ref screenHeight);
            }
            else
            {
                onGetSanpshotSize.Invoke(out screenWidth, out screenHeight);
            }

            SceneTrack curTrack = SceneTrackController.Instance.GetSceneTrackByTrackIndex(index);
            CameraInfo info = GetTrackCameraInfo(curTrack);

            // Each ~(1 << n) clears bit n of the mask, so gizmo, selectable, PPT page, PPT item
            // and no-snapshot layers are removed from track captures.
            info.cullingMask = info.cullingMask & ~(1 << LayerId.GizmoLayer) & ~(1 << LayerId.Selectable) & ~(1 << LayerId.PPTPage) & ~(1 << LayerId.PPTItem) & ~(1 << LayerId.NoSnapshotLayer);

            SnapshotManager.Instance.SnapshotTarget(target, info, screenWidth, screenHeight);
        }

        /// <summary>
        /// Uses the page's scene track pose, or the main camera pose when the page has none, and
        /// always removes NoSnapshotLayer.
        /// </summary>
        private static CameraInfo GetPageCameraInfo(PageInstance page)
        {
            SceneTrack sceneTrack = SceneTrackController.Instance.GetSceneTrackByPage(page);

            CameraInfo info = GetTrackCameraInfo(sceneTrack);

            // 截图不应该截进信息窗口以及3d菜单指示符号
            info.cullingMask = info.cullingMask & ~(1 << LayerId.NoSnapshotLayer);
            return info;
        }

        private static CameraInfo GetTrackCameraInfo(SceneTrack sceneTrack)
        {
            CameraInfo cameraInfo = new CameraInfo();

            if (sceneTrack != null)
            {
                /// 截条目 按照条目的镜头角度截图            
                cameraInfo.position = sceneTrack.GetCameraPos();
                cameraInfo.rotation = Quaternion.Euler(sceneTrack.GetCameraRot());
                cameraInfo.fieldOfView = sceneTrack.GetCameraFOV();
            }
            else
            {
                /// 截封面或同步给控制端封面 按照主相机角度截图
                cameraInfo.position = CameraManager.MainCamera.gameObject.transform.position;
                cameraInfo.rotation = CameraManager.MainCamera.gameObject.transform.rotation;
                cameraInfo.fieldOfView = CameraManager.MainCamera.fieldOfView;
            }

            // These fields come from the main camera whichever pose was chosen above.
            cameraInfo.rect = CameraManager.MainCamera.rect;
            cameraInfo.backgroundColor = CameraManager.MainCamera.backgroundColor;
            cameraInfo.orthographic = CameraManager.MainCamera.orthographic;
            cameraInfo.clearFlags = CameraManager.MainCamera.clearFlags;
            cameraInfo.orthographicSize = CameraManager.MainCamera.orthographicSize;
            cameraInfo.nearClipPlane = CameraManager.MainCamera.nearClipPlane;
            cameraInfo.farClipPlane = CameraManager.MainCamera.farClipPlane;

            // A zero mask is skipped, so a camera that renders nothing adds no layers to the
            // buffer.
            if (CameraManager.MainCamera.cullingMask != 0)
            {
                mainCameraCullingMaskBuffer |= CameraManager.MainCamera.cullingMask;
            }
            CameraManager.CullingMaskCameras.ForEach(cam =>
            {
                if (null != cam)
                {
                    // Each non-null culling-mask camera overwrites clearFlags in list order, so
                    // the last one in the list decides it.
                    cameraInfo.clearFlags = cam.clearFlags;
                    if(cam.cullingMask != 0)
                    {
                        mainCameraCullingMaskBuffer |= cam.cullingMask;
                    }
                }
            });

            cameraInfo.cullingMask |= mainCameraCullingMaskBuffer;

            return cameraInfo;
        }

        /// <summary>
        /// Zero inputs become the screen size. Both sides are then halved together, with integer
        /// division, while the longer side exceeds 1024 and the shorter exceeds 512. For example,
        /// 3840×2160 becomes 1920×1080 and then 960×540, and stops because 960 is not above 1024. A
        /// portrait 1080×2400 becomes 540×1200 and then 270×600, because the test is made before
        /// each halving. Exceptions are swallowed and leave the values as they were.
        /// </summary>
        public static void CalcSnapShotSize(ref int width, ref int height)
        {

            try
            {
                if (width == 0)
                    width = Screen.width;
                if (height == 0)
                    height = Screen.height;

                if (width >= height)
                {
                    while (width > SnapShotMaxSide && height > SnapShotMinSide)
                    {
                        width = width / 2;
                        height = height / 2;
                    }
                }
                else
                {
                    while (height > SnapShotMaxSide && width > SnapShotMinSide)
                    {
                        width = width / 2;
                        height = height / 2;
                    }
                }
            }
            catch
            {

            }

        }

        /// <summary>
        /// Only replaces zero dimensions with the screen size. Nonzero inputs are returned
        /// unchanged.
        /// </summary>
        private static void CalcUnmodifiedSnapShotSize(ref int width, ref int height)
        {
            try
            {
                if (width == 0)
                    width = Screen.width;
                if (height == 0)
                    height = Screen.height;
            }
            catch
            {
            }
        }

    }
}
