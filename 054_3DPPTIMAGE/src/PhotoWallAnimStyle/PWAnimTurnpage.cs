/*
 * Shows a photo wall as a stack of cards and turns the front card to the back on a click or an
 * auto-play tick. InitImgState sets the zone size and per-slot offsets, then InitState lays out
 * every image. Each card's depth slot is drawn by pulling its top corners right and down, and its
 * collider and the container are resized to match. turnpage runs one DOTween sequence: the front
 * card folds away while the cards behind move forward one slot. When the sequence completes,
 * currentId advances with wrap-around. The fields currentId, seqs and canClick are shared by these
 * paths, and canClick blocks new turns while a sequence runs.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using _3DPPT_IMAGE;

// 翻转（卡片）
namespace PhotoWallAnimStyle
{
    /// <summary>
    /// Registered for PhotoWallShowType.PWAnimTurnpage. Slot 0 is the front card at index
    /// currentId. Slots 1 to maxc-1 are the next indices, wrapping past the end of the list, and
    /// every other image waits transparent one slot beyond the last.
    /// </summary>
    [PWAnimStyleAttribute(PhotoWallShowType.PWAnimTurnpage)]
    public class PWAnimTurnpage : IPhotoWallAnimStyle
    {
        /// <summary>
        /// Base zone size. The card offsets and real-size scaling are measured against it.
        /// </summary>
        public float Zonewith = 300f;
        public float Zonehight = 300f;
        /// <summary>
        /// Index in imageItemList of the card now in front.
        /// </summary>
        private int currentId = 0;
        private int maxShowNum = 7;
        /// <summary>
        /// Per-slot shift of the top corners. InitImgState overwrites these defaults before any
        /// layout is done.
        /// </summary>
        private float offsetx = 10f;
        private float offsety = 10f;
        private Sequence seqs;
        private Tween CallAuto;
        private Tween movetween;
        /// <summary>
        /// True only while no layout, turn sequence or auto play is running. ItemOnPointerClick
        /// ignores clicks while it is false.
        /// </summary>
        private bool canClick = false;
        private ND3DPPTCommon.Task _previewTask = null;

        public void InitImgState(PhotoWallComp photoWallComp, DelegateVoid OnInitTweensCompleted, bool cansnapot = true)
        {
            canClick = false;
            if (seqs != null)
            {
                seqs.Kill(false);
            }
            //最大偏移值与高度比率
            offsetx = Zonewith / 4 / (maxShowNum - 1);
            offsety = Zonehight / 2 / (maxShowNum - 1);
            currentId = 0;

            photoWallComp.TransRect.sizeDelta = new Vector2(Zonewith, Zonehight);
            photoWallComp.bordler.size = new Vector3(Zonewith, Zonehight, 0.14f);
            photoWallComp.bordler.center = Vector3.zero;

            InitState(photoWallComp, OnInitTweensCompleted, cansnapot);
        }

        private void InitState(PhotoWallComp photoWallComp, DelegateVoid OnInitTweensCompleted, bool cansnapot = true)
        {
            // Stops any render update still pending from an earlier layout before a new one is
            // queued at the end.
            StopWaitPreviewTextBackground();
            // Number of stacked slots. It is at most one less than the image count, but at least
            // one, so a single image still gets a visible slot.
            int maxc = Mathf.Max(Mathf.Min(photoWallComp.imageItemList.Count - 1, maxShowNum), 1);
            //注册自动播放事件
            photoWallComp.autoPlayManager.Register(photoWallComp.imageItemList.Count, 1, OnAutoFunc, photoWallComp);
            float maxwith = 0f;//获取图片最大宽度
            float maxaddwith = 0f;
            for (int i = 0; i < photoWallComp.imageItemList.Count; i++)
            {
                // The first pass sizes each image, sets its depth slot and works out the widest
                // image and the largest corner shift. The container size depends on both.
                PhotoWallImageItem item = photoWallComp.imageItemList[i];

                float imgPicWith = Zonewith;
                float imgPicHight = Zonehight;
                // In RealSize mode the image keeps its aspect. A 600x900 texture gets wh 0.667,
                // giving 200x300. A 1600x900 texture gets wh 1.778 and ratio 0.75, giving 400x225.
                // The 0.25 floor on ratio applies once wh exceeds 16.
                if (photoWallComp.itemDataPhotoWall.ImageShowType == ItemImageShowType.RealSize)
                {
                    float wh = item.ItemTex.width / (float)item.ItemTex.height;
                    if (wh <= 1)
                    {
                        imgPicHight = Zonehight;
                        imgPicWith = imgPicHight * wh;
                    }
                    else
                    {
                        float ratio = Mathf.Sqrt(1 / wh);
                        ratio = Mathf.Max(ratio, 0.25f);
                        imgPicHight = Zonehight * ratio;
                        imgPicWith = imgPicHight * wh;
                    }
                }

                maxwith = Mathf.Max(imgPicWith, maxwith);

                item.oldSize = new Vector2(imgPicWith, imgPicHight);
                // toy is zero for a full-height image and negative for a shorter one.
                float tox = Zonewith / 2 - imgPicWith / 2;
                float toy = imgPicHight / 2 - Zonehight / 2;
                Vector3 topos = new Vector3(tox, toy, 0);

                item.oldpoint = topos;
                item.rect.sizeDelta = new Vector2(imgPicWith, imgPicHight);
                item.boxCollider.size = new Vector3(imgPicWith, imgPicHight, 0.14f);
                item.rect.anchoredPosition3D = topos;
                item.rect.transform.localRotation = Quaternion.Euler(Vector3.zero);
                // Each item is moved to the front of the sibling list in turn, so item 0 ends up
                // last and is drawn over the later items.
                item.transform.SetAsFirstSibling();

                item.itemImg.cornerOffsetTL = Vector3.zero;
                item.itemImg.cornerOffsetTR = Vector3.zero;
                item.itemImg.cornerOffsetBL = Vector3.zero;
                item.itemImg.cornerOffsetBR = Vector3.zero;

                item.gameObject.SetActive(true);

                if (i == currentId)
                {
                    item.transform.SetAsLastSibling();
                }

                // This is a visible slot. Its depth z is i*0.2, and its top corners move by the
                // slot offset scaled by its height share. A full-height card in slot 2 gets (25,
                // -50).
                if (i >= currentId && i < currentId + maxc)
                {
                    item.rect.anchoredPosition3D = new Vector3(tox, toy, i * 0.2f);

                    float imgofx = offsetx * (i - currentId) * imgPicHight / Zonehight;
                    float imgofy = offsety * (i - currentId) * imgPicHight / Zonehight;
                    item.itemImg.cornerOffsetTL = new Vector3(imgofx, -imgofy, 0);
                    item.itemImg.cornerOffsetTR = new Vector3(imgofx, -imgofy, 0);
                    item.itemImg.color = new Color(1, 1, 1, 1);

                    maxaddwith = Mathf.Max(maxaddwith, imgofx);
                    // The collider widens by the x shift and loses the y shift in height, and its
                    // center moves by half of each, so it covers the slanted card.
                    item.boxCollider.size = new Vector3(imgPicWith + imgofx, imgPicHight - imgofy, 0.14f);
                    item.boxCollider.center = new Vector2(imgofx / 2f, -imgofy / 2f);
                }
                else
                {
                    // This is a hidden card. It sits one slot past the last visible one, with
                    // alpha 0. The fade in turnpage brings it into view when it becomes the last
                    // visible card.
                    float imgofx = offsetx * (maxc + 1) * imgPicHight / Zonehight;
                    float imgofy = offsety * (maxc + 1) * imgPicHight / Zonehight;
                    item.itemImg.cornerOffsetTL = new Vector3(imgofx, -imgofy, 0);
                    item.itemImg.cornerOffsetTR = new Vector3(imgofx, -imgofy, 0);
                    item.itemImg.color = new Color(1, 1, 1, 0);

                    item.rect.anchoredPosition3D = new Vector3(tox, toy, (maxc + 1) * 0.2f);
                    maxaddwith = Mathf.Max(maxaddwith, imgofx);
                    item.boxCollider.size = new Vector3(imgPicWith + imgofx, imgPicHight - imgofy, 0.14f);
                    item.boxCollider.center = new Vector2(imgofx / 2f, -imgofy / 2f);
                }
            }

            // The container grows by the largest corner shift. With ten full-height images and a
            // zone of 300, maxc is 7, the hidden cards shift by 12.5*8 = 100, and maxwith becomes
            // 400.
            maxwith = maxwith + maxaddwith;

            //重新设置控件大小
            photoWallComp.TransRect.sizeDelta = new Vector2(maxwith, Zonehight);
            photoWallComp.bordler.size = new Vector3(maxwith, Zonehight, 0.14f);
            photoWallComp.bordler.center = Vector3.zero;

            for (int i = 0; i < photoWallComp.imageItemList.Count; i++)
            {
                PhotoWallImageItem item = photoWallComp.imageItemList[i];
                // The second pass re-centers each card horizontally in the widened container and
                // keeps its y from the first pass. In the example above a 300-wide card gets x =
                // 50 - 100 = -50. oldpoint is updated here because turnpage and PutToBack move
                // cards back to it.
                Vector3 topos = new Vector3((maxwith - item.rect.sizeDelta.x) / 2 - maxaddwith, item.oldpoint.y, 0);
                item.oldpoint = topos;
                // Only x and y are set, so the depth slots from the first pass stay.
                item.rect.anchoredPosition = new Vector2(topos.x, topos.y);
            }
            canClick = true;
            if (OnInitTweensCompleted != null)
            {
                OnInitTweensCompleted();
            }

            //播放轮播
            if (photoWallComp.itemDataPhotoWall.PlayMode == PhotoWallPlayMode.AutoPlay)
            {
                // Any earlier delayed start is killed so that repeated layouts leave only one
                // pending call.
                if (CallAuto != null)
                {
                    CallAuto.Kill();
                }
                CallAuto = DOVirtual.DelayedCall(2f, () =>
                {
                    StartAutoPlay(photoWallComp);
                });
            }

            if (cansnapot)
            {
                // A snapshot-capable layout schedules a render update; a cansnapot of false skips
                // it.
                _previewTask = ND3DPPTCommon.Task.CreateTask(WaitPreviewTextBackground(photoWallComp), true);
            }
        }

        /// <summary>
        /// Waits 0.02 s, then raises PWAnimCommon.UpdateRender for this wall if anything is
        /// subscribed.
        /// </summary>
        IEnumerator WaitPreviewTextBackground(PhotoWallComp photoWallComp)
        {
            yield return new WaitForSeconds(0.02f);
            if (PWAnimCommon.UpdateRender != null)
            {
                PhotoWallEventArgs arg = new PhotoWallEventArgs();
                arg.PhotoWall = photoWallComp;
                PWAnimCommon.UpdateRender(this, arg);
            }
        }

        private void StopWaitPreviewTextBackground()
        {
            if (_previewTask != null)
            {
                _previewTask.Stop();
                _previewTask = null;
            }
        }

        /// <summary>
        /// The clicked index is ignored. Any accepted click turns the front card once.
        /// </summary>
        public void ItemOnPointerClick(PhotoWallComp photoWallComp, int index)
        {
            if (!canClick)
                return;

            int turnnum = 0;
            turnpage(photoWallComp, turnnum);
        }

        /// <summary>
        /// turnnum counts extra turns chained after this one. 0 means a single turn.
        /// </summary>
        private void turnpage(PhotoWallComp photoWallComp, int turnnum = 0)
        {
            // A single card has no card behind it to turn to, so it stays in its slot.
            if (photoWallComp.imageItemList.Count < 2)
                return;
            canClick = false;
            if (seqs != null)
            {
                seqs.Kill(false);
            }
            // This maxc has no floor of 1, but the count check above keeps it at least 1.
            int maxc = Mathf.Min(photoWallComp.imageItemList.Count - 1, maxShowNum);
            seqs = DOTween.Sequence();

            //第一个动画：把第一个先移到最底下

            seqs.Join(DOVirtual.Float(0, photoWallComp.imageItemList[currentId].oldSize.y, 0.8f, value =>
            {
                float ofy = value;
                if (ofy >= photoWallComp.imageItemList[currentId].oldSize.y / 2)
                {
                    ofy = photoWallComp.imageItemList[currentId].oldSize.y / 2;
                }
                PhotoWallImageItem item = photoWallComp.imageItemList[currentId];
                item.itemImg.cornerOffsetTL = new Vector3(-ofy, -value, 0);
                item.itemImg.cornerOffsetTR = new Vector3(-ofy, -value, 0);
                float oldwidth = item.rect.sizeDelta.x;
                float oldhight = item.rect.sizeDelta.y;
                item.boxCollider.size = new Vector3(oldwidth - ofy, oldhight - value, 0.14f);
                item.boxCollider.center = new Vector2(-ofy / 2f, -value / 2f);
            }).OnComplete(() =>
            {
                //进行zoder替换
                photoWallComp.imageItemList[currentId].rect.anchoredPosition3D = new Vector3(photoWallComp.imageItemList[currentId].oldpoint.x, photoWallComp.imageItemList[currentId].oldpoint.y, (maxc + 1) * 0.2f);

                photoWallComp.imageItemList[currentId].transform.SetAsFirstSibling();
            }));

            //第二个动画：其他的后移
            for (int c = 0; c < maxc; c++)
            {
                // Index of the card behind slot c, with wrap-around. One subtraction is enough,
                // because currentId+c+1 never reaches twice the count.
                int tempC = c + currentId + 1;
                if (tempC >= photoWallComp.imageItemList.Count)
                {
                    tempC = tempC - photoWallComp.imageItemList.Count;
                }

                PhotoWallImageItem rawImageobj = photoWallComp.imageItemList[tempC];
                // The card entering the last visible slot fades from alpha 0 to 1. All cards ahead
                // of it are made opaque at once.
                if (c == maxc - 1)
                {
                    seqs.Join(DOVirtual.Float(0, 255, 0.8f, value =>
                    {
                        rawImageobj.itemImg.color = new Color(1, 1, 1, value / 255);
                    }));
                }
                else
                {
                    rawImageobj.itemImg.color = new Color(1, 1, 1, 1);
                }

                // Target offset for slot c, one slot nearer the front than before.
                float ofx = offsetx * c * rawImageobj.oldSize.y / Zonehight;
                float ofy = offsety * c * rawImageobj.oldSize.y / Zonehight;
                float oldx = rawImageobj.itemImg.cornerOffsetTL.x;
                float oldy = -rawImageobj.itemImg.cornerOffsetTL.y;
                // The corner moves in a straight line from its old offset to the new one. y is
                // given as the line k*x+b through both points. For a full-height card going from
                // (25,50) to (12.5,25), k = 2 and b = 0.
                float k = (oldy - ofy) / (oldx - ofx);
                float b = ofy - k * ofx;
                float oldwidth = rawImageobj.rect.sizeDelta.x;
                float oldhight = rawImageobj.rect.sizeDelta.y;
                seqs.Join(DOVirtual.Float(oldx, ofx, 0.84f, value =>
                {
                    rawImageobj.itemImg.cornerOffsetTL = new Vector3(value, -(k * value + b), 0);
                    rawImageobj.itemImg.cornerOffsetTR = new Vector3(value, -(k * value + b), 0);
                    rawImageobj.boxCollider.size = new Vector3(oldwidth + value, oldhight - (k * value + b), 1);
                    rawImageobj.boxCollider.center = new Vector2(value / 2f, -(k * value + b) / 2f);
                }).OnComplete(() =>
                {
                    rawImageobj.itemImg.cornerOffsetTL = new Vector3(ofx, -ofy, 0);
                    rawImageobj.itemImg.cornerOffsetTR = new Vector3(ofx, -ofy, 0);
                    rawImageobj.boxCollider.size = new Vector3(oldwidth + ofx, oldhight - ofy, 0.14f);
                    rawImageobj.boxCollider.center = new Vector2(ofx / 2f, -ofy / 2f);
                }));
            }

            // This runs when the sequence completes. currentId advances with wrap-around, and the
            // depths of the visible slots are reassigned as c*0.2 from the new front card.
            seqs.OnComplete(() =>
            {
                currentId++;
                if (currentId >= photoWallComp.imageItemList.Count)
                {
                    currentId = 0;
                }

                for (int c = 0; c < maxc; c++)
                {
                    int tempC = c + currentId;
                    if (tempC >= photoWallComp.imageItemList.Count)
                    {
                        tempC = tempC - photoWallComp.imageItemList.Count;
                    }

                    PhotoWallImageItem item = photoWallComp.imageItemList[tempC];
                    item.rect.anchoredPosition3D = new Vector3(item.oldpoint.x, item.oldpoint.y, (c) * 0.2f);
                }

                // Chained turns start the next sequence from here. Clicks are re-enabled only
                // after the last one.
                if (turnnum > 0)
                {
                    turnnum--;
                    turnpage(photoWallComp, turnnum);
                }
                else
                {
                    canClick = true;
                }
            });
        }

        /// <summary>
        /// Puts a single card into the hidden state: transparent, shifted as slot maxc+1, placed at
        /// depth (maxShowNum+1)*0.2 and first among its siblings. Its collider is reduced to zero
        /// size.
        /// </summary>
        private void PutToBack(PhotoWallComp photoWallComp, int index)
        {
            PhotoWallImageItem item = photoWallComp.imageItemList[index];
            int maxc = Mathf.Min(photoWallComp.imageItemList.Count - 1, maxShowNum);
            //还原图片的参数
            float imgofx = offsetx * (maxc + 1) * item.oldSize.y / Zonehight;
            float imgofy = offsety * (maxc + 1) * item.oldSize.y / Zonehight;
            item.itemImg.cornerOffsetTL = new Vector3(imgofx, -imgofy, 0);
            item.itemImg.cornerOffsetTR = new Vector3(imgofx, -imgofy, 0);
            item.itemImg.color = new Color(1, 1, 1, 0);

            //防止位置异常
            item.rect.anchoredPosition3D = new Vector3(item.oldpoint.x, item.oldpoint.y, (maxShowNum + 1) * 0.2f);

            item.transform.SetAsFirstSibling();

            float oldwidth = item.rect.sizeDelta.x;
            float oldhight = item.rect.sizeDelta.y;
            item.boxCollider.size = new Vector3(0, 0, 0.14f);
            item.boxCollider.center = new Vector2(0, 0);
        }

        public void ItemOnPointerEnter(PhotoWallComp photoWallComp, int index)
        {

        }

        public void ItemOnPointerExit(PhotoWallComp photoWallComp, int index)
        {
        }

        public void ItemOnpressClick(PhotoWallComp photoWallComp, int index)
        {

        }

        /// <summary>
        /// Kills the turn sequence. Each image gets flat corners, full opacity and a centered
        /// collider the size of its rect.
        /// </summary>
        public void Destroy(PhotoWallComp photoWallComp)
        {
            if (seqs != null)
            {
                seqs.Kill();
            }
            List<PhotoWallImageItem> items = photoWallComp.imageItemList;
            for (int i = 0; i < items.Count; i++)
            {
                PhotoWallImageItem item = items[i];
                item.itemImg.cornerOffsetTL = Vector3.zero;
                item.itemImg.cornerOffsetTR = Vector3.zero;
                item.itemImg.cornerOffsetBL = Vector3.zero;
                item.itemImg.cornerOffsetBR = Vector3.zero;
                item.itemImg.color = new Color(1, 1, 1, 1);

                float oldwidth = item.rect.sizeDelta.x;
                float oldhight = item.rect.sizeDelta.y;
                item.boxCollider.size = new Vector3(oldwidth, oldhight, 1f);
                item.boxCollider.center = new Vector2(0, 0);
            }
        }

        public void SendPWAnimDrag(PhotoWallComp photoWallComp, Vector3 dragDeltaPoint)
        {

        }

        public void SendPWAnimDragBegain(PhotoWallComp photoWallComp, Vector3 dragDeltaPoint)
        {

        }

        public void SendPWAnimDragEnd(PhotoWallComp photoWallComp, Vector3 dragDeltaPoint)
        {

        }

        public void EidteRemove(PhotoWallComp photoWallComp)
        {

        }

        /// <summary>
        /// This style returns no list of visible items.
        /// </summary>
        public List<PhotoWallImageItem> VisiblePhotoWallItem()
        {
            return null;
        }

        /// <summary>
        /// Does nothing while the auto-play manager's GameObject is inactive. Otherwise clicks are
        /// blocked until StopAutoPlay re-enables them.
        /// </summary>
        public void StartAutoPlay(PhotoWallComp photoWallComp)
        {
            if (!photoWallComp.autoPlayManager.gameObject.activeSelf) return;
            canClick = false;
            photoWallComp.autoPlayManager.StartAutoPlay();
        }

        public void StopAutoPlay(PhotoWallComp photoWallComp)
        {
            if (!photoWallComp.autoPlayManager.gameObject.activeSelf) return;
            photoWallComp.autoPlayManager.StopAutoPlay();
            canClick = true;
        }

        /// <summary>
        /// Callback registered with the auto-play manager in InitState. The index is ignored, and
        /// each tick turns one card only while the play mode is AutoPlay.
        /// </summary>
        private void OnAutoFunc(PhotoWallComp photoWallComp, int index)
        {
            if (photoWallComp.itemDataPhotoWall.PlayMode == PhotoWallPlayMode.AutoPlay)
            {
                turnpage(photoWallComp, 0);
            }
        }
    }
}
