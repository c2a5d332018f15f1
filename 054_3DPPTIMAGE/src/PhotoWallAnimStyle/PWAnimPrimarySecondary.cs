/*
 * Builds a four-layer, depth-stacked photo wall from clones of the component's images and moves
 * the view toward a chosen picture. The constructor picks random slot layouts once, and
 * InitImgState uses them to create the layers, clone the source images into the slots and hide the
 * originals; Destroy undoes this. Clicks and the auto-play manager both go through MoveToNextItem,
 * which pans the content and cycles the layers' depth in one DOTween sequence. The doAnima flag
 * and curIndex stop a move from starting while another runs or when the target is unchanged, and
 * canClick is cleared while auto-play runs.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using _3DPPT_IMAGE;

namespace PhotoWallAnimStyle
{
    [PWAnimStyleAttribute(PhotoWallShowType.PrimarySecondary)]
    public class PWAnimPrimarySecondary : IPhotoWallAnimStyle
    {
        /// <summary>
        /// Depth gap between neighbouring layers: layers start at z 0, 300, 600 and 900, and 4 ×
        /// 300 = 1200 is the span a layer jumps back when it wraps.
        /// </summary>
        private int layerOffset = 300;

        /// <summary>
        /// Multiplier on the distance to get a tween duration; the result is clamped, so nearly
        /// every move takes the clamp value.
        /// </summary>
        private float moveSpeed = 200f;

        /// <summary>
        /// When a layer's z would reach this value or less during a depth move, it wraps to the
        /// back.
        /// </summary>
        private int forwardMax = -100;

        /// <summary>
        /// Twenty slots (x, y, size scale, layer index in w), used when the component has five or
        /// more source images.
        /// </summary>
        private List<Vector4> postionSize4 = new List<Vector4>();
        /// <summary>
        /// Ten slots in the same format, used when there are fewer than five source images.
        /// </summary>
        private List<Vector4> postionSizeSmal4 = new List<Vector4>();

        private List<RectTransform> layerTransforms = new List<RectTransform>();
        private List<PhotoWallImageItem> imageItemList = new List<PhotoWallImageItem>();

        /// <summary>
        /// Starts at -1 so the first MoveToNextItem(0) is not skipped as a move to the current
        /// item.
        /// </summary>
        private int curIndex = -1;

        /// <summary>
        /// Set for the whole run of a move sequence so that moves don't overlap.
        /// </summary>
        private bool doAnima = false;

        private bool canClick = true;

        private Tween CallAuto;

        private Sequence seq = null;

        public PWAnimPrimarySecondary()
        {
            // ram1, ram2 and ram3 pick a random order of the four slot groups: each index removes
            // one group from the shrinking list, and the group that is left goes last. With ram1 =
            // 2, ram2 = 0 and ram3 = 1, the order is groups 2, 0, 3, 1.
            int ram1 = Random.Range(0, 4);
            int ram2 = Random.Range(0, 3);
            int ram3 = Random.Range(0, 2);
            var stiste = new List<Vector3[]>();

            stiste.Add(new Vector3[] { new Vector3(-123f, -25.1f, 1.1f), new Vector3(-246.45f, 33.9f, 0.9f), new Vector3(-28.6f, 104f, 1.2f), new Vector3(-244.26f, -121.6f, 1.1f), new Vector3(20f, -147.7f, 1.13f) });

            stiste.Add(new Vector3[] { new Vector3(0.5f, -156.3f, 1.3f), new Vector3(-166.4f, -107.2f, 0.99f), new Vector3(185.6f, -70.1f, 1.2f), new Vector3(-55.5f, 2.9f, 1.2f), new Vector3(171.2f, -226f, 1.5f) });

            stiste.Add(new Vector3[] { new Vector3(-123f, -45.7f, 1f), new Vector3(-41.2f, 69.6f, 0.95f), new Vector3(-263.76f, 40.3f, 1.3f), new Vector3(98.1f, -51.3f, 1.1f), new Vector3(-123f, -177.7f, 1.3f) });

            stiste.Add(new Vector3[] { new Vector3(95f, -86.78f, 1.09f), new Vector3(-103.6f, -27.9f, 1.4f), new Vector3(-34.82f, -186.6f, 1.4f), new Vector3(18.1f, 130.6f, 1.3f), new Vector3(221.7f, -25.1f, 1.34f) });

            var getSte = new List<Vector3[]>();
            getSte.Add(stiste[ram1]);
            stiste.RemoveAt(ram1);

            getSte.Add(stiste[ram2]);
            stiste.RemoveAt(ram2);

            getSte.Add(stiste[ram3]);
            stiste.RemoveAt(ram3);

            getSte.Add(stiste[0]);

            // The position in getSte becomes each slot's layer index, so the random order decides
            // which layer each group of slots lands on.
            postionSize4 = GetDisorderArr(getSte);

            stiste.Clear();
            stiste.Add(new Vector3[] { new Vector3(-172f, -193.7f, 1.13f), new Vector3(-123f, -25.1f, 1.1f), new Vector3(-163.2f, 45.1f, 0.9f) });

            stiste.Add(new Vector3[] { new Vector3(-77.2f, 2.9f, 1.2f), new Vector3(123.5f, 80.5f, 1.5f) });

            stiste.Add(new Vector3[] { new Vector3(15.7f, -51.3f, 1.3f), new Vector3(-157.5f, -9.2f, 1.1f), new Vector3(162.6f, -177.7f, 1.3f) });

            stiste.Add(new Vector3[] { new Vector3(95f, -123f, 1.09f), new Vector3(221.7f, -25.1f, 1.34f) });

            // The same ram values are reused, so the small layout gets the same group-to-layer
            // order as the large one.
            getSte.Clear();
            getSte.Add(stiste[ram1]);
            stiste.RemoveAt(ram1);

            getSte.Add(stiste[ram2]);
            stiste.RemoveAt(ram2);

            getSte.Add(stiste[ram3]);
            stiste.RemoveAt(ram3);

            getSte.Add(stiste[0]);

            postionSizeSmal4 = GetDisorderArr(getSte);
        }

        public void Destroy(PhotoWallComp photoWallComp)
        {
            // Kill(true) jumps the running sequence to its end before the layers it moves are
            // destroyed.
            if (seq != null)
                seq.Kill(true);

            // The cloned items are children of the layers, so destroying the layers also removes
            // the clones; the list is then only cleared.
            while (layerTransforms.Count > 0)
            {
                int removeLast = layerTransforms.Count - 1;
                GameObject.Destroy(layerTransforms[removeLast].gameObject);
                layerTransforms.RemoveAt(removeLast);
            }
            imageItemList.Clear();
            List<PhotoWallImageItem> photoWallImageList = photoWallComp.imageItemList;
            for (int i = 0; i < photoWallImageList.Count; i++)
            {
                photoWallImageList[i].gameObject.SetActive(true);
            }

            // Puts the content back at the origin with no rotation, undoing the pans from
            // MoveToNextItem.
            RectTransform trsContentRect = photoWallComp.trsContent.GetComponent<RectTransform>();
            trsContentRect.anchoredPosition3D = Vector3.zero;
            photoWallComp.trsContent.localRotation = Quaternion.Euler(Vector3.zero);
        }

        public void EidteRemove(PhotoWallComp photoWallComp)
        {
            //Do nothing
        }

        public void InitImgState(PhotoWallComp photoWallComp, DelegateVoid OnInitTweensCompleted, bool cansnapot = true)
        {
            // Clones from an earlier call are destroyed and rebuilt; the layers are created only
            // once and reused.
            photoWallComp.TransRect.sizeDelta = new Vector2(450, 350);
            CreateLayers(photoWallComp);
            for (int i = 0; i < imageItemList.Count; i++)
            {
                GameObject.Destroy(imageItemList[i].gameObject);
            }
            imageItemList.Clear();
            CreatePhotoWallImage(photoWallComp);
            List<PhotoWallImageItem> photoWallImageList = photoWallComp.imageItemList;
            for (int i = 0; i < photoWallImageList.Count; i++)
            {
                photoWallImageList[i].gameObject.SetActive(false);
            }

            //自动播放
            photoWallComp.autoPlayManager.Register(imageItemList.Count, 2.2f, OnAutoFunc, photoWallComp);
            // If curIndex is already 0 from an earlier run, this first move returns at once.
            MoveToNextItem(photoWallComp, 0);
            //自动播放
            if (photoWallComp.itemDataPhotoWall.PlayMode == PhotoWallPlayMode.AutoPlay)
            {
                // Cancels a pending start from an earlier call so that only one delayed start
                // fires.
                if (CallAuto != null) CallAuto.Kill(false);
                CallAuto = DOVirtual.DelayedCall(1, () =>
                {
                    OnInitTweensCompleted();
                    StartAutoPlay(photoWallComp);
                });
            }
        }

        private void CreateLayers(PhotoWallComp photoWallComp)
        {
            if (layerTransforms.Count == 0)
            {
                // Each layer is sent to the first sibling as it is made, so after the loop layer_4
                // (farthest) is drawn first and layer_1 (nearest) last, on top.
                for (int i = 0; i < 4; i++)
                {
                    GameObject layerObj = new GameObject("layer_" + (i + 1));
                    layerObj.transform.parent = photoWallComp.trsContent;
                    layerObj.transform.localPosition = new Vector3(0, 0, i * layerOffset);
                    layerObj.transform.localEulerAngles = Vector3.zero;
                    layerObj.transform.localScale = Vector3.one;
                    RectTransform rectTrans = layerObj.AddComponent<RectTransform>();
                    rectTrans.sizeDelta = new Vector2(layerOffset * 4, 600);
                    rectTrans.SetAsFirstSibling();
                    layerTransforms.Add(rectTrans);
                }
            }
        }

        /// <summary>
        /// Clones source images into the slots in turn, going back to the first source image when
        /// they run out. With 3 source images, total is 10 and the source indices run 0, 1, 2, 0,
        /// 1, 2, …
        /// </summary>
        private void CreatePhotoWallImage(PhotoWallComp photoWallComp)
        {
            int a4 = 0;
            int total = 20;
            var useSte = postionSize4;
            if (photoWallComp.imageItemList.Count < 5)
            {
                total = 10;
                useSte = postionSizeSmal4;
            }

            for (int i = 0; i < total; i++)
            {
                if (a4 > photoWallComp.imageItemList.Count - 1)
                {
                    a4 = a4 - photoWallComp.imageItemList.Count;
                }

                // The source is activated before Instantiate so the clone starts active;
                // InitImgState hides the sources afterwards.
                photoWallComp.imageItemList[a4].gameObject.SetActive(true);
                GameObject itemObj = GameObject.Instantiate(photoWallComp.imageItemList[a4].gameObject);
                var item = itemObj.GetComponent<PhotoWallImageItem>();
                item.ItemID = i;

                item.currentPhotoWallComp = photoWallComp;
                item.itemImg.material = null;
                imageItemList.Add(item);

                //默认长度
                float defaultWidth = cellSize;
                float defaultHeight = cellSize;

                // Fits the texture inside a 100 × 100 cell while keeping its aspect ratio. A 200 ×
                // 100 texture gives 100 × 50, and a slot scale of 1.2 then makes it 120 × 60.
                if (item.ItemTex.width > item.ItemTex.height)
                {
                    defaultHeight = cellSize / item.ItemTex.width * item.ItemTex.height;
                }
                else
                {
                    defaultWidth = cellSize / item.ItemTex.height * item.ItemTex.width;
                }

                // w picks the layer, xy the position within it and z the size scale.
                item.transform.parent = layerTransforms[(int)useSte[i].w];
                item.transform.localPosition = (Vector2)useSte[i];
                Vector2 sizeDel = new Vector2(defaultWidth, defaultHeight) * useSte[i].z;
                item.rect.sizeDelta = sizeDel;
                item.boxCollider.size = sizeDel;
                item.boxCollider.center = new Vector3(0, 0, 0);
                item.transform.localEulerAngles = Vector3.zero;
                item.transform.localScale = Vector3.one;

                item.itemImg.cornerOffsetTL = Vector3.zero;
                item.itemImg.cornerOffsetTR = Vector3.zero;
                item.itemImg.cornerOffsetBL = Vector3.zero;
                item.itemImg.cornerOffsetBR = Vector3.zero;

                // The shade depends on the depth of the item's layer, so farther layers look
                // darker and more transparent.
                item.itemImg.color = GetColorByZ(item.transform.parent.localPosition.z);
                a4++;
            }
        }

        /// <summary>
        /// Maps depth to a grey level and alpha: z 0 gives 1, z 900 gives (2 − 0.75) / 2 = 0.625,
        /// and z 1200 gives 0.5.
        /// </summary>
        private Color GetColorByZ(float z)
        {
            float light = (2 - z / (layerOffset * 4)) / 2;
            return new Color(light, light, light, light);
        }

        public void ItemOnPointerClick(PhotoWallComp photoWallComp, int index)
        {
            // While auto-play runs, clicks are ignored.
            if (canClick)
            {
                MoveToNextItem(photoWallComp, index);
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

        public void SendPWAnimDrag(PhotoWallComp photoWallComp, Vector3 dragDeltaPoint)
        {

        }

        public void SendPWAnimDragBegain(PhotoWallComp photoWallComp, Vector3 dragDeltaPoint)
        {

        }

        public void SendPWAnimDragEnd(PhotoWallComp photoWallComp, Vector3 dragDeltaPoint)
        {

        }

        public List<PhotoWallImageItem> VisiblePhotoWallItem()
        {
            // Returns the field itself, so callers see later changes to the list.
            return imageItemList;
        }

        /// <summary>
        /// Centres the chosen item in two panned steps, X first and then Y, and then shifts every
        /// layer's depth so that the item's layer comes to the front.
        /// </summary>
        private void MoveToNextItem(PhotoWallComp photoWallComp, int index)
        {
            if (curIndex == index)
                return;
            if (doAnima)
                return;

            // Kill(true) finishes any earlier sequence before the new one starts.
            if (seq != null)
                seq.Kill(true);

            //移动锁定
            doAnima = true;
            curIndex = index;

            Vector3 moveTo = imageItemList[index].transform.localPosition;
            seq = DOTween.Sequence();

            Vector3 preTrsContentPos = photoWallComp.trsContent.localPosition;
            float xDis = (imageItemList[index].transform.localPosition.x - photoWallComp.trsContent.localPosition.x);
            // With moveSpeed 200, any distance of 0.0015 or more reaches the 0.3 s clamp. Only a
            // distance of zero gives an instant step.
            float Xspeed = Mathf.Abs(moveSpeed * xDis);

            if (Xspeed > 0.3f)
            {
                Xspeed = 0.3f;
            }

            float yDis = (imageItemList[index].transform.localPosition.y - photoWallComp.trsContent.localPosition.y);
            float Yspeed = Mathf.Abs(moveSpeed * yDis);

            if (Yspeed > 0.3f)
            {
                Yspeed = 0.3f;
            }

            // The content moves to the negative of the item's position so the item ends up at the
            // content's origin.
            seq.Append(photoWallComp.trsContent.DOLocalMove(new Vector3(-moveTo.x, preTrsContentPos.y, preTrsContentPos.z), Xspeed));
            seq.Append(photoWallComp.trsContent.DOLocalMove(new Vector3(-moveTo.x, -moveTo.y, preTrsContentPos.z), Yspeed));
            
            //层级变换
            var moveToZ = imageItemList[index].transform.parent.localPosition.z;
            var moveSpeedY = Mathf.Abs(moveSpeed * moveToZ);

            if (moveSpeedY > 0.5f)
            {
                moveSpeedY = 0.5f;
            }
            // Layer depths are captured when the sequence is built and then moved by the tweened
            // offset. Wrapping a layer changes its captured start here.
            var startLayer = new float[] { layerTransforms[0].localPosition.z, layerTransforms[1].localPosition.z, layerTransforms[2].localPosition.z, layerTransforms[3].localPosition.z };
            // Example: layers at 0, 300, 600 and 900 with a target layer at 300. Once the value
            // reaches 100, layer 0 gives 0 − 100 ≤ −100, so its start becomes 1200 and it ends at
            // 900. The other layers end at 0, 300 and 600, with the target layer at the front.
            seq.Append(DOVirtual.Float(0, moveToZ, moveSpeedY, value =>
            {
                for (int i = 0; i < 4; i++)
                {
                    if ((startLayer[i] - value) <= forwardMax)
                    {
                        startLayer[i] = layerOffset * 4 + startLayer[i];
                        // The wrapped layer becomes the first sibling so that it is drawn behind
                        // the others.
                        layerTransforms[i].SetAsFirstSibling();
                    }

                    layerTransforms[i].localPosition = new Vector3(layerTransforms[i].localPosition.x, layerTransforms[i].localPosition.y, startLayer[i] - value);
                }

                //改变Image 的颜色
                for (int i = 0; i < imageItemList.Count; i++)
                {
                    imageItemList[i].itemImg.color = GetColorByZ(imageItemList[i].transform.parent.localPosition.z);
                }
            }

            ));

            seq.OnComplete(() =>
            {
                // This is the only place in the sequence that unlocks moves; KillSeq unlocks them
                // if the sequence is cancelled.
                doAnima = false;
            });
        }

        public void StartAutoPlay(PhotoWallComp photoWallComp)
        {
            canClick = false;
            photoWallComp.autoPlayManager.StartAutoPlay();//自动播放的开关， 如果不需要自动播放， 请注释此行代码
        }

        /// <summary>
        /// Called by the auto-play manager with the next item index. It does nothing if the manager
        /// object is inactive or the play mode is not auto-play.
        /// </summary>
        private void OnAutoFunc(PhotoWallComp photoWallComp, int index)
        {
            if (!photoWallComp.autoPlayManager.gameObject.activeSelf) return;
            if (!(photoWallComp.itemDataPhotoWall.PlayMode == PhotoWallPlayMode.AutoPlay)) return;
            MoveToNextItem(photoWallComp, index);
        }

        public void StopAutoPlay(PhotoWallComp photoWallComp)
        {
            // If the manager object is inactive, this returns early and canClick stays unchanged.
            if (!photoWallComp.autoPlayManager.gameObject.activeSelf) return;
            photoWallComp.autoPlayManager.StopAutoPlay();
            canClick = true;
        }

        public void KillSeq()
        {
            // Kill(false) stops the sequence where it is, without running OnComplete, so the
            // layers can stay mid-move; doAnima is cleared here instead.
            if (seq != null)
                seq.Kill(false);
            doAnima = false;
        }

        private static float cellSize = 100;

        /// <summary>
        /// Flattens the slot groups into one list, storing each group's index in w, then swaps each
        /// element with a random later one.
        /// </summary>
        List<Vector4> GetDisorderArr(List<Vector3[]> arrTow)
        {
            List<Vector4> ass = new List<Vector4>();
            for (int i = 0; i < arrTow.Count; i++)
            {
                for (int u = 0; u < arrTow[i].Length; u++)
                {
                    ass.Add(new Vector4(arrTow[i][u].x, arrTow[i][u].y, arrTow[i][u].z, i));
                }
            }

            //打乱数组
            //初始化打乱次数
            int disCount = 1;
            //从数组长度开始倒退
            int length = ass.Count;
            int i3 = 0;
            //做一个随机的长度位
            System.Random r = new System.Random();
            //打乱次数表达式 == 打乱数组次数
            while (disCount != length)
            {
                // Next(a, b) excludes b, so t always lies after i3. The loop runs Count − 1 times,
                // and i3 always equals disCount − 1 before the increment.
                int t = r.Next(disCount++, length);
                var temp = ass[i3];
                ass[i3] = ass[t];
                ass[t] = temp;
                i3++;
            }

            return ass;
        }
    }
}
