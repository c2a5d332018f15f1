/*
 * Lays out the photo wall items on a horizontal arc of five slots at fixed angles, and turns the
 * arc one slot at a time when a side item is clicked or on each auto-play tick. InitImgState sizes
 * every item and the wall, registers OnAutoFunc with the auto-play manager and draws the resting
 * layout. Clicks and auto-play then drive a DOTween float from 0 to a target angle, and that float
 * calls DoAnim every frame. DoAnim turns the banked offset currentOff plus the live angle into
 * which item sits in which slot, and Turnoffset fades an extra item in beyond one end of the arc
 * while another fades out. currentOff only changes when a tween completes, so killing a tween
 * returns the arc to the last finished position.
 */
using _3DPPT_IMAGE;
using DG.Tweening;
using ND3DPPTCommon;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace PhotoWallAnimStyle
{

    [PWAnimStyle(PhotoWallShowType.TypeOrder_2)]
    public class TypeOrder_2 : IPhotoWallAnimStyle
    {
        /// <summary>
        /// Stops auto-play and any running spin and removes the extra clone item. It then restores
        /// every item to full opacity, because the crossfade logic can leave some items partly
        /// transparent.
        /// </summary>
        public void Destroy(PhotoWallComp photoWallComp)
        {
            photoWallComp.autoPlayManager.StopAutoPlay();
            if (tween != null)
            {
                tween.Kill();
            }
            if (_temporaryobj != null)
            {
                GameObject.Destroy(_temporaryobj.gameObject);
            }
            for (int i = 0; i < photoWallComp.imageItemList.Count; i++)
            {
                photoWallComp.imageItemList[i].itemCanvasGroup.alpha = 1;
            }
        }

        public void EidteRemove(PhotoWallComp photoWallComp)
        {

        }

        /// <summary>
        /// Size of the wall area. InitImgState sizes the items, the wall rect and the border
        /// collider from these values, and DoAnim derives the arc radius from Zonewith.
        /// </summary>
        public float Zonewith = 800;
        /// <summary>
        /// Recomputed by InitImgState: with Zonewith 800 and limitDis 10 it becomes (800 - 60) / 5
        /// * 1.3 = 192.4.
        /// </summary>
        public float itemWith = 100;
        public float Zonehight = 500;
        private DG.Tweening.Tween CallAuto;
        /// <summary>
        /// Margin kept between the outermost slot and the wall edge when the radius is computed;
        /// six of these margins are also subtracted when items are sized.
        /// </summary>
        private float limitDis = 10;
        /// <summary>
        /// Degrees of rotation from spins that ran to completion. DoAnim adds the live tween angle
        /// to this value to find the current item order.
        /// </summary>
        private float currentOff = 0;
        /// <summary>
        /// Slot angles from left to right. Index 3 (25) is used as the step between slots, and
        /// index 4 (50) is the outermost angle used for the radius.
        /// </summary>
        public List<float> PointAngl = new List<float> { -50, -25, 0, 25, 50 };

        /// <summary>
        /// Places the items for a total rotation of currentOff + ang. Whole 25 degree steps pick
        /// which item comes first, and the remainder offa shifts every slot angle. Example:
        /// currentOff 0 and ang -30 give count (int)(-1.2) = -1 and offa -5, because the C#
        /// remainder keeps the dividend's sign. With six items lastId is then -1 and firstId is 1,
        /// so item 1 is drawn at -55 degrees.
        /// </summary>
        public void DoAnim(float ang, PhotoWallComp photoWallComp, DelegateVoid OnInitTweensCompleted = null)
        {
            // With two or fewer items, earlier spins are ignored, because the banked offset is
            // zeroed on every call.
            if (photoWallComp.imageItemList.Count <= 2)
            {
                currentOff = 0;
            }
            int Startid = GetStartid(photoWallComp.imageItemList.Count, ang);
            int count = (int)(currentOff / PointAngl[3]);
            count += (int)(ang / PointAngl[3]);
            float offa = ang % PointAngl[3];
            // lastId lies between -(N-1) and N-1. A positive value k makes the first item N - k
            // and a negative value makes it -k, so one completed step to the right brings the last
            // item to the front.
            int lastId = count % photoWallComp.imageItemList.Count;
            int firstId = 0;
            if (photoWallComp.imageItemList.Count > 2)
            {
                if (lastId == 0)
                {
                    firstId = 0;
                }
                else if (lastId > 0)
                {
                    firstId = photoWallComp.imageItemList.Count - lastId;
                }
                else
                {
                    firstId = -lastId;
                }
            }
            else
            {
                //图片数量是2张
                if (ang >= 0)
                {//右滑
                    // Two items use fixed start slots. Mid-turn, a rightward spin starts at slot
                    // 1, while a finished step or rest uses slots 2 and 3. A leftward spin does
                    // the reverse.
                    Startid = 1;
                    if (offa == 0)
                    {
                        Startid = 2;
                    }
                }
                else
                {
                    Startid = 2;
                    if (offa == 0)
                    {
                        Startid = 1;
                    }
                }
            }
            List<int> cout = new List<int>();
            int count1 = 0;
            // Radius chosen so the outer slot at 50 degrees lands limitDis inside the half-width.
            // With the defaults this is (400 - 10) / sin 50° ≈ 509.
            float r = (Zonewith / 2 - limitDis) / Mathf.Sin(PointAngl[4] * Mathf.Deg2Rad);

            // id2 keeps the first item index for Turnoffset, since firstId is advanced inside the
            // loop.
            int id2 = firstId;
            // Fills slots from Startid to the last one, taking consecutive items and wrapping past
            // the end of the list. The count1 check stops before any item is placed twice when
            // there are fewer items than slots.
            for (int i = Startid; i < PointAngl.Count; i++)
            {
                if (count1 >= photoWallComp.imageItemList.Count)
                {
                    break;
                }
                if (firstId >= photoWallComp.imageItemList.Count)
                {
                    firstId = 0;
                }

                // Records which slot each item took, so that a click can turn that slot to the
                // centre.
                if (weizhiDic.ContainsKey(firstId))
                {
                    weizhiDic[firstId] = i;
                }
                else
                {
                    weizhiDic.Add(firstId, i);
                }
                cout.Add(firstId);
                float ang1 = PointAngl[i];
                ang1 += offa;
                // x = r sin a, and z = |r cos a| - r, which is 0 at the centre and negative
                // elsewhere. The item goes to depth -z, so side items sit further back: with the
                // default radius, about 48 at 25 degrees and about 182 at 50 degrees.
                float x = r * Mathf.Sin((ang1) * Mathf.Deg2Rad);
                float z = 0;
                if (ang1 != 0)
                {
                    z = Mathf.Abs(r * Mathf.Cos((ang1) * Mathf.Deg2Rad)) - r;
                }
                // Slot 2 is the centre, so its item becomes the one clicks are compared against.
                if (i == 2)
                {
                    currentid = firstId;
                }
                photoWallComp.imageItemList[firstId].gameObject.SetActive(true);
                photoWallComp.imageItemList[firstId].rect.transform.localPosition = new Vector3(x, 0, -z);
                // The item is yawed by the negated angle, so its facing follows its place on the
                // arc.
                photoWallComp.imageItemList[firstId].rect.transform.localRotation = Quaternion.Euler(new Vector3(0, -(ang1), 0));
                // && binds tighter than ||. Middle placements and the resting layout are made
                // fully opaque. The first placed item is made opaque only when ang is at least 25,
                // and the fifth only when ang is at most -25; otherwise they keep the alpha they
                // already had.
                if (count1 > 0 && count1 < PointAngl.Count - 1 || offa == 0 || count1 == 0 && ang >= PointAngl[3] || count1 == PointAngl.Count - 1 && ang <= PointAngl[1])
                {
                    photoWallComp.imageItemList[firstId].itemCanvasGroup.alpha = 1;
                }
                count1++;
                firstId++;
            }

            // With more than five items, the ones not placed in this pass are hidden and parked at
            // depth r with no rotation.
            if (photoWallComp.imageItemList.Count > 5)
            {
                for (int i = 0; i < photoWallComp.imageItemList.Count; i++)
                {
                    if (cout.Contains(i))
                    {
                        continue;
                    }
                    photoWallComp.imageItemList[i].gameObject.SetActive(false);
                    photoWallComp.imageItemList[i].rect.anchoredPosition3D = new Vector3(0, 0, r);
                    photoWallComp.imageItemList[i].rect.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
                }

            }


            // At rest no extra item is needed, so the clone is created if it is missing and then
            // hidden.
            if (offa == 0)
            {
                if (_temporaryobj == null)
                {
                    temporaryobj(photoWallComp);
                }
                _temporaryobj.gameObject.SetActive(false);
            }
            else
            {

                // Mid-step, an extra item is shown one step beyond an end of the arc. index is
                // that slot (-1 or 5 for five or more items), and firstId1 picks the item whose
                // opacity falls as the entering one rises.
                if (photoWallComp.imageItemList.Count == 3)
                {
                    if (offa >= 0)
                    {
                        int firstId1 = id2 + 2;
                        Turnoffset(photoWallComp, offa, r, 0, firstId1, ang, id2);

                    }
                    else
                    {
                        int firstId1 = id2;
                        Turnoffset(photoWallComp, offa, r, 4, firstId1, ang, id2);
                    }
                }
                else if (photoWallComp.imageItemList.Count == 4)
                {
                    if (offa > 0)
                    {

                        int firstId1 = id2 + 3;
                        Turnoffset(photoWallComp, offa, r, Startid - 1, firstId1, ang, id2);

                    }
                    else
                    {
                        int firstId1 = id2;
                        Turnoffset(photoWallComp, offa, r, Startid + 4, firstId1, ang, id2);

                    }


                }
                else if (photoWallComp.imageItemList.Count >= 5)
                {

                    if (offa >= 0)
                    {

                        int firstId1 = id2 + 5;
                        if (photoWallComp.imageItemList.Count == 5)
                        {
                            firstId1 = id2 + 4;
                        }

                        Turnoffset(photoWallComp, offa, r, -1, firstId1, ang, id2);
                    }
                    else
                    {
                        int firstId1 = id2;
                        Turnoffset(photoWallComp, offa, r, 5, firstId1, ang, id2);
                    }

                }

            }
            OnInitTweensCompleted?.Invoke();

        }

        /// <summary>
        /// Crossfades a leaving item with an entering one. The item at id, wrapped once, gets alpha
        /// 1 - |offa| / 25, and the entering object gets |offa| / 25 at angle (index - 2) * 25 +
        /// offa. Example: offa 10 with index -1 puts it at -65 degrees with alpha 0.4, while the
        /// leaving item drops to 0.6.
        /// </summary>
        public void Turnoffset(PhotoWallComp photoWallComp, float offa, float r, int index, int id, float ang, int firstId)
        {

            if (id >= photoWallComp.imageItemList.Count)
            {
                id -= photoWallComp.imageItemList.Count;
            }
            photoWallComp.imageItemList[id].itemCanvasGroup.alpha = 1 - Mathf.Clamp01(Mathf.Abs(offa / PointAngl[3]));
            float ang1 = (index - 2) * PointAngl[3];
            ang1 += offa;
            float x1 = r * Mathf.Sin((ang1) * Mathf.Deg2Rad);
            float z1 = 0;
            if (ang1 != 0)
            {
                z1 = Mathf.Abs(r * Mathf.Cos((ang1) * Mathf.Deg2Rad)) - r;
            }
            var temporaryobj1 = _temporaryobj;
            // With more than five items, a real list item enters instead of the clone. It is the
            // one after the five visible items when turning left, or the one before them when
            // turning right, wrapped into range.
            if (photoWallComp.imageItemList.Count > 5)
            {
                if (ang <= 0)
                {
                    id = firstId + 5;
                }
                else
                {
                    id = firstId - 1;
                }

                if (id >= photoWallComp.imageItemList.Count)
                {
                    id -= photoWallComp.imageItemList.Count;
                }
                else if (id < 0)
                {
                    id += photoWallComp.imageItemList.Count;
                }
                temporaryobj1 = photoWallComp.imageItemList[id];
            }

            temporaryobj1.rect.anchoredPosition3D = new Vector3(0, 0, r);

            // For the clone, this copies the size and texture of the leaving item, so the same
            // picture appears at the opposite end. For a list item, id is that item itself.
            temporaryobj1.rect.sizeDelta = photoWallComp.imageItemList[id].rect.sizeDelta;

            temporaryobj1.rect.transform.localPosition = new Vector3(x1, 0, -z1);
            temporaryobj1.rect.transform.localRotation = Quaternion.Euler(new Vector3(0, -(ang1), 0));
            temporaryobj1.itemImg.texture = photoWallComp.imageItemList[id].itemImg.texture;
            temporaryobj1.itemCanvasGroup.alpha = Mathf.Clamp01(Mathf.Abs(offa / PointAngl[3]));
            temporaryobj1.gameObject.SetActive(true);
        }

        /// <summary>
        /// Returns the first slot to fill, so small sets stay centred. Two or fewer items start at
        /// the centre, three fill slots 1 to 3, four fill 1 to 4 when turning right and 0 to 3
        /// otherwise, and five or more fill all slots.
        /// </summary>
        public int GetStartid(int itemCount, float ang)
        {
            int Startid = 0;

            if (itemCount <= 2)
            {
                Startid = 2;
            }
            else if (itemCount == 3)
            {
                Startid = 1;
            }
            else if (itemCount == 4)
            {
                if (ang >= 0)
                {
                    Startid = 1;
                }
                else
                {
                    Startid = 0;
                }
            }
            else
            {
                Startid = 0;
            }

            return Startid;
        }
        private PhotoWallImageItem _temporaryobj = null;
        /// <summary>
        /// Creates the extra item once from the photo wall prefab in the asset bundle, parents it
        /// under the wall content and hides it, then returns the cached item on later calls. The
        /// tag is set only when the component had to be added.
        /// </summary>
        public PhotoWallImageItem temporaryobj(PhotoWallComp photoWallComp)
        {
            if (_temporaryobj == null)
            {
                string _abPath = ImageCompInitialize.Instance.abPath;
                GameObject photoWallRawImagePrefab = LoadAB.GetPrefabFromAB(_abPath, "Assets/Resources/Prefab/PhotoWall/PhotoWallRawImage.prefab");
                GameObject go = GameObject.Instantiate(photoWallRawImagePrefab);
                go.transform.SetParent(photoWallComp.trsContent, false);
                go.gameObject.SetActive(false);
                _temporaryobj = go.GetComponent<PhotoWallImageItem>();
                if (_temporaryobj == null)
                {
                    _temporaryobj = go.AddComponent<PhotoWallImageItem>();
                    _temporaryobj.transform.tag = ImageCompInitialize.Instance.photoWallTagName;
                }
            }
            return _temporaryobj;
        }


        /// <summary>
        /// Blocks clicks while a spin or auto-play runs.
        /// </summary>
        private bool canclick = false;

        /// <summary>
        /// Index of the item in the centre slot after the latest DoAnim.
        /// </summary>
        private int currentid = 0;
        /// <summary>
        /// Maps item index to slot index; written by DoAnim and read on click.
        /// </summary>
        private Dictionary<int, int> weizhiDic = new Dictionary<int, int>();
        public List<PhotoWallImageItem> VisiblePhotoWallItem()
        {
            return null;
        }

        /// <summary>
        /// Resets to the resting layout and sets all sizes. It must run before clicks or auto-play,
        /// because it creates the clone and registers OnAutoFunc.
        /// </summary>
        public void InitImgState(PhotoWallComp photoWallComp, DelegateVoid OnInitTweensCompleted, bool cansnapot = true)
        {
            Debug.LogError("########################################1111111111111111");
            StopWaitPreviewTextBackground();
            temporaryobj(photoWallComp);
            currentOff = 0;
            itemWith = Zonewith - limitDis * 6;
            itemWith = itemWith / (5);
            itemWith *= 1.3f;
            // Fits each texture into a box itemWith wide and Zonehight tall, using its
            // height-to-width ratio. With the defaults the box ratio is 500 / 192.4 ≈ 2.6. An
            // image 3000 wide by 1000 high gets width 192.4 and height ≈ 64, while one 1000 wide
            // by 3000 high is capped at height 500 and width ≈ 167. The collider is sized to match
            // the rect.
            for (int i = 0; i < photoWallComp.imageItemList.Count; i++)
            {
                PhotoWallImageItem arg0 = photoWallComp.imageItemList[i];
                float wanh = (Zonehight) / (itemWith); ;
                float Tex2dbi = (float)arg0.ItemTex.height / (float)arg0.ItemTex.width;
                if (wanh >= Tex2dbi)
                {
                    arg0.rect.sizeDelta = new Vector2(itemWith, Tex2dbi * itemWith);
                    arg0.boxCollider.size = new Vector3(itemWith, Tex2dbi * itemWith, 1);
                    arg0.boxCollider.center = Vector3.zero;
                }
                else
                {
                    arg0.rect.sizeDelta = new Vector2((Zonehight) / (Tex2dbi), Zonehight);
                    arg0.boxCollider.size = new Vector3((Zonehight) / (Tex2dbi), Zonehight, 1);
                    arg0.boxCollider.center = Vector3.zero;
                }

            }
            photoWallComp.TransRect.sizeDelta = new Vector2(Zonewith, Zonehight);
            photoWallComp.bordler.size = new Vector3(Zonewith, Zonehight, 1);
            photoWallComp.bordler.center = Vector3.zero;

            // OnAutoFunc receives each auto-play tick from the manager.
            photoWallComp.autoPlayManager.Register(photoWallComp.imageItemList.Count, 3, OnAutoFunc, photoWallComp);
            canclick = false;
            DoAnim(0, photoWallComp, OnInitTweensCompleted);
            canclick = true;

            // In auto-play mode, auto-play starts after a 2 second delay that ignores time scale.
            // Any pending delay is killed first, so repeated calls start it only once.
            if (photoWallComp.itemDataPhotoWall.PlayMode == PhotoWallPlayMode.AutoPlay)
            {
                // 自动播放
                if (CallAuto != null)
                {
                    CallAuto.Kill();
                }
                CallAuto = DOVirtual.DelayedCall(2f, () =>
                {
                    StartAutoPlay(photoWallComp);
                }, true);
            }
            if (cansnapot)
            {
                // Schedules the deferred render refresh unless the caller passes false.
                _previewTask = ND3DPPTCommon.Task.CreateTask(this.WaitPreviewTextBackground(photoWallComp), true);
            }

        }


        Tween tween = null;
        /// <summary>
        /// Turns the clicked side item to the centre. For example, a click on slot 4 (50 degrees)
        /// tweens ang from 0 to -50 over one second and redraws each frame. Clicks are ignored
        /// while blocked, on the centre item, and on items with no recorded slot.
        /// </summary>
        public void ItemOnPointerClick(PhotoWallComp photoWallComp, int index)
        {

            if (canclick && currentid != index)
            {
                if (weizhiDic.ContainsKey(index))
                {
                    int cout = weizhiDic[index];
                    float offvalue = -PointAngl[cout];
                    if (tween != null)
                    {
                        tween.Kill();
                    }
                    canclick = false;
                    tween = DOVirtual.Float(0, offvalue, 1.0f, (float value) =>
                    {
                        DoAnim(value, photoWallComp);
                    }).OnComplete(() =>
                    {
                        // canclick is cleared when the spin starts, so clicks are re-enabled only
                        // once its offset has been added.
                        currentOff += offvalue;
                        canclick = true;
                        if (_temporaryobj != null)
                        {
                            _temporaryobj.gameObject.SetActive(false);
                        }
                    });
                }

            }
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

        public void SendPWAnimDrag(PhotoWallComp photoWallComp, Vector3 dragDeltaPoint) { }

        public void SendPWAnimDragBegain(PhotoWallComp photoWallComp, Vector3 dragDeltaPoint) { }

        public void SendPWAnimDragEnd(PhotoWallComp photoWallComp, Vector3 dragDeltaPoint) { }

        /// <summary>
        /// Blocks clicks before auto-play starts, and acts only when the manager's object is
        /// active.
        /// </summary>
        public void StartAutoPlay(PhotoWallComp photoWallComp)
        {
            if (photoWallComp.autoPlayManager.gameObject.activeSelf)
            {
                canclick = false;
                photoWallComp.autoPlayManager.StartAutoPlay();
            }
        }

        /// <summary>
        /// Killing the tween skips its OnComplete, so currentOff keeps the last finished position.
        /// DoAnim(0) then returns the arc to that position before clicks are allowed again.
        /// </summary>
        public void StopAutoPlay(PhotoWallComp photoWallComp)
        {
            if (photoWallComp.autoPlayManager.gameObject.activeSelf)
            {
                photoWallComp.autoPlayManager.StopAutoPlay();
                if (tween != null)
                {
                    tween.Kill();
                }
                DoAnim(0, photoWallComp);
                canclick = true;
            }
        }

        /// <summary>
        /// Each tick turns the arc one step left (-25 degrees) over one second. Any unfinished spin
        /// is killed first and its partial offset is dropped; the offset is added only when this
        /// tween completes.
        /// </summary>
        private void OnAutoFunc(PhotoWallComp photoWallComp, int index)
        {
            if (photoWallComp.itemDataPhotoWall.PlayMode == PhotoWallPlayMode.AutoPlay)
            {
                float offvalue = PointAngl[1];

                if (tween != null)
                {
                    tween.Kill();
                }

                tween = DOVirtual.Float(0, offvalue, 1.0f, (float value) =>
                {
                    DoAnim(value, photoWallComp);
                }).OnComplete(() =>
                {
                    currentOff += offvalue;
                    if (_temporaryobj != null)
                    {
                        _temporaryobj.gameObject.SetActive(false);
                    }
                });
            }


        }

        private Task _previewTask = null;
        /// <summary>
        /// Waits 0.02 seconds, recentres the border collider, and raises UpdateRender for this wall
        /// if it has subscribers.
        /// </summary>
        private IEnumerator WaitPreviewTextBackground(PhotoWallComp photoWallComp)
        {
            yield return new WaitForSeconds(0.02f);

            //新建场景第一次需要先更新一下
            //高度改变重新更新一下
            photoWallComp.bordler.center = Vector3.zero;
            if (PWAnimCommon.UpdateRender != null)
            {
                PhotoWallEventArgs arg = new PhotoWallEventArgs();
                arg.PhotoWall = photoWallComp;
                PWAnimCommon.UpdateRender(this, arg);
            }
        }

        /// <summary>
        /// Stops a pending refresh so a new InitImgState replaces any earlier one.
        /// </summary>
        private void StopWaitPreviewTextBackground()
        {
            if (_previewTask != null)
            {
                _previewTask.Stop();
                _previewTask = null;
            }
        }
    }
}
