/*
 * Keeps one texture drawing board and one on-screen follow button per scene object, both keyed by
 * the object's GUID, and drives a single shared mouse brush. StartPaint runs a per-frame coroutine
 * that turns mouse or three-finger presses into brush start and stop. Each finished stroke is
 * reported through OnGraffitiOneStep as texture bytes from before and after the stroke. A board
 * and its button take turns being visible through the OnShow and OnHide callbacks. Texture bytes
 * cached by Load are used when boards are created, and board priorities are renumbered so the
 * newest or raised board holds the highest value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CYBEVIO.Game.Scripts.Player;
using CYBEVIO.Paint;
using CYBEVIO.VLLogicToolKit.Paint;
using CYBEVIO.VLPaint;
using VLPaint.PelmeNo;

namespace CYBEVIO.VREditor.Paint
{
    public class VLGraffitiPaintMgr : IVLSingleton<VLGraffitiPaintMgr>
    {
        /// <summary>
        /// Raised once per finished stroke, and a second time when the stroke's start snapshot
        /// belongs to another board. Each payload carries the board and its texture bytes before
        /// (OldData) and after (NewData), which VLOperateGraffiti replays for undo and redo.
        /// </summary>
        public Action<VLGraffitiPaintData> OnGraffitiOneStep;

        public bool IsPainting { get; set; } = false;

        /// <summary>
        /// Boards keyed by the owning object's GUID; GetBoardById scans these entries instead of
        /// indexing the key.
        /// </summary>
        Dictionary<string, VLTextureDrawingBoard> boards = new Dictionary<string, VLTextureDrawingBoard>();

        /// <summary>
        /// Follow buttons keyed by the same GUID as boards; entries leave only through OnBtnDelete,
        /// DestroyAllLabels or Clear.
        /// </summary>
        Dictionary<string, VL_FollowObjectButton> followObjectButtons = new Dictionary<string, VL_FollowObjectButton>();

        /// <summary>
        /// Shared brush, created lazily by StartPaint; the width, color and erase setters do
        /// nothing until it exists.
        /// </summary>
        VLTextureDrawingMouseBrushHandler brushHandler;

        /// <summary>
        /// Texture bytes per GUID from the last Load; null until Load runs and emptied by
        /// ClearBoards, after which CreateBoard takes its no-cache path.
        /// </summary>
        Dictionary<string, byte[]> cachDatas;

        /// <summary>
        /// Parent of all follow buttons, created under the canvas passed with the first button.
        /// </summary>
        private Transform btnContainer;

        private GameObject mainCanvas;

        public void Init()
        {

        }

        /// <summary>
        /// Destroys every follow button and board but, unlike Clear, leaves the button container
        /// and the factory state in place.
        /// </summary>
        public void DestroyAllLabels()
        {
            foreach (var btn in followObjectButtons)
            {
                GameObject.Destroy(btn.Value.gameObject);
            }
            followObjectButtons.Clear();

            ClearBoards();
        }

        /// <summary>
        /// Full reset: buttons, their container, the factory's state and all boards, plus the
        /// cached bytes through ClearBoards.
        /// </summary>
        public void Clear()
        {
            foreach (var btn in followObjectButtons)
            {
                GameObject.Destroy(btn.Value.gameObject);
            }
            followObjectButtons.Clear();

            if (btnContainer)
            {
                GameObject.Destroy(btnContainer.gameObject);
            }


            VLTextureDrawingFactory.Instance.Clear();

            ClearBoards();

            mainCanvas = null;
        }

        /// <summary>
        /// Each board is destroyed before the map is emptied, and the cached bytes are dropped
        /// along with them.
        /// </summary>
        private void ClearBoards()
        {
            foreach (var board in boards)
            {
                board.Value.Destroy();
            }
            boards.Clear();

            cachDatas?.Clear();
        }

        public void OnHandlerDeleteGO(VLGraffitiPaintObjectInfo delObj)
        {
            if (delObj == null)
            {
                return;
            }
            OnHandlerDeleteGO(delObj.GUID);
        }

        /// <summary>
        /// Removes the board first, which renumbers the other priorities, then asks the button to
        /// delete itself. The followObjectButtons entry is not removed here; OnBtnDelete, wired as
        /// the button's OnActionDelete, removes it.
        /// </summary>
        public void OnHandlerDeleteGO(string guid)
        {
            if (string.IsNullOrEmpty(guid))
            {
                return;
            }
            var board = GetBoardById(guid);
            if (board != null)
            {
                DeleteBoardById(board);
            }

            VL_FollowObjectButton btn;
            if (followObjectButtons.TryGetValue(guid, out btn))
            {
                btn.DeleteSelf();
            }
        }

        /// <summary>
        /// Does nothing when the object is null or already has a board. Otherwise the board is
        /// added to the map before SetDefaultBoardPriority, so its priority equals the new count;
        /// for example, the third board gets 3. A button is made only if none exists for the GUID,
        /// and painting starts right after the board is shown.
        /// </summary>
        public void CreateDrawingBoard(VLGraffitiPaintObjectInfo curSelectGameObject, Canvas mainCanvas)
        {
            if (curSelectGameObject != null)
            {
                VLTextureDrawingBoard board = GetBoardById(curSelectGameObject.GUID);
                if (board == null)
                {
                    CreateBoard(ref board, curSelectGameObject, mainCanvas);
                    boards.Add(curSelectGameObject.GUID, board);

                    SetDefaultBoardPriority(board);

                    if (!followObjectButtons.ContainsKey(curSelectGameObject.GUID))
                    {
                        VL_FollowObjectButton objBtn = CreateFollowObjectButton(curSelectGameObject.gameObject, curSelectGameObject.GUID, mainCanvas);
                        if (objBtn)
                        {
                            followObjectButtons[curSelectGameObject.GUID] = objBtn;
                        }
                    }
                    board.OnShow = this.OnBoardShow;
                    board.OnHide = this.OnBoardHide;
                    board.Show();
                    StartPaint();
                }
            }
        }



        /// <summary>
        /// Used when a follow button is clicked for an object with no board. Unlike
        /// CreateDrawingBoard, it sets no priority, makes no button and does not start painting,
        /// and it re-shows a board that already exists.
        /// </summary>
        private void OnlyCreateDrawingBoard(VLGraffitiPaintObjectInfo curSelectGameObject, Canvas canvas)
        {
            if (curSelectGameObject)
            {
                VLTextureDrawingBoard board = GetBoardById(curSelectGameObject.GUID);
                if (board == null)
                {
                    CreateBoard(ref board, curSelectGameObject, canvas);
                    boards[curSelectGameObject.GUID] = board;
                }
                board.OnShow = this.OnBoardShow;
                board.OnHide = this.OnBoardHide;
                board.Show();
            }
        }

        /// <summary>
        /// The board and the button for one GUID are shown alternately: showing a board hides its
        /// button.
        /// </summary>
        private void OnBoardShow(VLTextureDrawingBoard board)
        {
            if (followObjectButtons.ContainsKey(board.GUID))
            {
                VL_FollowObjectButton btn = null;
                followObjectButtons.TryGetValue(board.GUID, out btn);
                if (btn)
                {
                    btn.Hide();
                }
            }
        }

        /// <summary>
        /// Hiding a board brings its button back.
        /// </summary>
        private void OnBoardHide(VLTextureDrawingBoard board)
        {
            if (followObjectButtons.ContainsKey(board.GUID))
            {
                VL_FollowObjectButton btn = null;
                followObjectButtons.TryGetValue(board.GUID, out btn);
                if (btn)
                {
                    btn.Show();
                }
            }
        }

        /// <summary>
        /// When the cache holds bytes for the GUID, the factory is called with false and the board
        /// is filled through SetTextureBytes. When the GUID is missing from the cache, or there is
        /// no cache, the factory is called with true. The GUID is stamped on the board so the
        /// callbacks and DeleteBoardById can map it back to its key.
        /// </summary>
        private void CreateBoard(ref VLTextureDrawingBoard board, VLGraffitiPaintObjectInfo curSelectGameObject, Canvas mainCanvas = null)
        {
            if (cachDatas != null)
            {
                if (cachDatas.ContainsKey(curSelectGameObject.GUID))
                {
                    byte[] data = null;
                    cachDatas.TryGetValue(curSelectGameObject.GUID, out data);
                    if (data != null)
                    {
                        board = VLTextureDrawingFactory.Instance.Create(curSelectGameObject.gameObject, false, mainCanvas);
                        board.SetTextureBytes(data);
                        board.GUID = curSelectGameObject.GUID;
                        return;
                    }
                }
                else
                {
                    board = VLTextureDrawingFactory.Instance.Create(curSelectGameObject.gameObject, true, mainCanvas);
                    board.GUID = curSelectGameObject.GUID;
                    return;
                }
            }
            else
            {
                board = VLTextureDrawingFactory.Instance.Create(curSelectGameObject.gameObject, true, mainCanvas);
                board.GUID = curSelectGameObject.GUID;
            }
        }

        /// <summary>
        /// Linear scan by key; returns null when no entry matches, including for a null id.
        /// </summary>
        public VLTextureDrawingBoard GetBoardById(string id)
        {
            VLTextureDrawingBoard board = null;
            foreach (var temp in boards)
            {
                if (temp.Key == id)
                {
                    board = temp.Value;
                    break;
                }
            }
            return board;
        }

        /// <summary>
        /// Priorities are renumbered before removal, while the board still holds its own value. For
        /// example, deleting priority 2 from 1, 2 and 3 turns the 3 into 2. Removal uses
        /// board.GUID, so that value must match the board's key.
        /// </summary>
        void DeleteBoardById(VLTextureDrawingBoard board)
        {
            if (boards.ContainsValue(board))
            {
                ReSetBoardPriority(board.Paintable.priority);
                boards.Remove(board.GUID);
                board.Destroy();

                board = null;
            }
        }

        private bool SelectTargetFlter()
        {
            return true;
        }

        /// <summary>
        /// Non-positive widths are rejected with an error log.
        /// </summary>
        public void SetPaintWidth(float width)
        {
            if (width <= 0)
            {
                Debug.LogError("Width cannot be less than or equal to 0!");
                return;
            }
            else
            {
                if (brushHandler != null)
                    brushHandler.SetSize(width);
            }
        }

        /// <summary>
        /// Sets the normal and the smooth brush color together so both stay the same.
        /// </summary>
        public void SetColor(Color color)
        {
            if (brushHandler != null)
            {
                brushHandler.Color = color;
                brushHandler.SmoothBrushColor = color;
            }
        }

        /// <summary>
        /// Builds the brush with its two shapes on first use, then resets the blend mode to
        /// AlphaBlend on every call, so starting to paint again leaves erase mode.
        /// </summary>
        public void StartPaint()
        {
            if (brushHandler == null)
            {
                brushHandler = VLTextureDrawingMouseBrushHandler.Create();
                brushHandler.SmoothBrushShape = ResourceLoaderHelper.Instance.LoadAssetByName<Sprite>("DLLInside/UI/SquareShape7").texture;
                brushHandler.Shape = ResourceLoaderHelper.Instance.LoadAssetByName<Sprite>("DLLInside/UI/CircleShape7").texture;
            }

            brushHandler.SetBlendMode(VLTextureDrawingMouseBrushHandler.BlendMode.AlphaBlend);

            VL_CursorEventMgr.Instance.SetCursor(VL_CursorType.CURSOR_BRUSH);

            IsPainting = true;
            // Only one polling loop runs at a time; StopPaint stops the stored iterator.
            if (mouseOperate != null)
            {
                VLCoroutineManager.StopCoroutine(mouseOperate);
            }
            mouseOperate = OnHandlerMouseOperate();
            VLCoroutineManager.StartCoroutine(mouseOperate);
        }

        private IEnumerator mouseOperate;


        /// <summary>
        /// Yields first, so presses are read from the next frame on. Down is checked before up, so
        /// a press and a release in the same frame start and then stop the brush. The loop runs
        /// until stopped and ignores input while IsPainting is false.
        /// </summary>
        IEnumerator OnHandlerMouseOperate()
        {
            while (true)
            {
                yield return null;
                if (IsPainting)
                {
                    if (GarraTec.GetMouseButtonDown(0) || GarraTec.GetThreeFingerDown())
                    {
                        OnHandlerMouseDown();
                    }

                    if (GarraTec.GetMouseButtonUp(0) || GarraTec.GetThreeFingerUp())
                    {
                        OnHandlerMouseUp();
                    }
                }
            }
        }

        /// <summary>
        /// Clears mouseOperate so the next StartPaint does not stop an iterator that has already
        /// ended, then stops the brush.
        /// </summary>
        public void StopPaint()
        {
            VL_CursorEventMgr.Instance.SetCursor(VL_CursorType.CURSOR_DEFAULT);

            if (mouseOperate != null)
            {
                VLCoroutineManager.StopCoroutine(mouseOperate);
                mouseOperate = null;
            }
            IsPainting = false;

            if (brushHandler)
            {
                brushHandler.StopPaint();
            }

        }

        /// <summary>
        /// Sends a mouse-up so a stroke in progress is ended and reported before input is ignored;
        /// the polling loop keeps running.
        /// </summary>
        public void DisableEditor()
        {
            IsPainting = false;
            OnHandlerMouseUp();
        }

        public void EnableEditor()
        {
            IsPainting = true;
        }

        /// <summary>
        /// Only changes the blend mode; does nothing before StartPaint has built the brush.
        /// </summary>
        public void StartErase()
        {
            if (brushHandler)
            {
                brushHandler.SetBlendMode(VLTextureDrawingMouseBrushHandler.BlendMode.AlphaErase);
            }

        }

        public void StopErase()
        {
            if (brushHandler)
            {
                brushHandler.SetBlendMode(VLTextureDrawingMouseBrushHandler.BlendMode.AlphaBlend);
            }
        }

        /// <summary>
        /// OnStartPainting is attached after brushHandler.StartPaint, and that callback captures
        /// the stroke's before snapshot.
        /// </summary>
        private void OnHandlerMouseDown()
        {
            if (brushHandler)
            {
                brushHandler.StartPaint();
                brushHandler.OnStartPainting = OnStartPainting;
            }
        }

        /// <summary>
        /// Snapshots the hit board's bytes as OldData; if the brush hit none of these boards,
        /// curData is left as it was.
        /// </summary>
        void OnStartPainting()
        {
            if (brushHandler.CurPaintObj)
            {
                VLTextureDrawingBoard board = GetBoardByObject(brushHandler.CurPaintObj);
                if (board != null)
                {
                    curData = new VLGraffitiPaintData();
                    curData.Board = board;
                    curData.OldData = curData.Board.GetTextureBytes();
                }
            }
        }

        /// <summary>
        /// Acts only once the brush has hit something, with three cases. With no snapshot, one step
        /// is sent with OldData equal to NewData, so undoing it changes nothing. With a snapshot of
        /// the same board, the snapshot gets its NewData and is sent. With a snapshot of another
        /// board, that board's step is sent, then an old-equals-new step for the board now hit.
        /// Steps are sent only when a listener and a matching board exist.
        /// </summary>
        void OnHandlerMouseUp()
        {
            if (brushHandler)
            {
                brushHandler.StopPaint();
                if (brushHandler.CurPaintObj)
                {
                    VLTextureDrawingBoard board = GetBoardByObject(brushHandler.CurPaintObj);

                    if (curData == null)
                    {
                        if (OnGraffitiOneStep != null && board != null)
                        {
                            VLGraffitiPaintData data1 = new VLGraffitiPaintData();
                            data1.Board = board;
                            data1.NewData = board.GetTextureBytes();
                            data1.OldData = data1.NewData;
                            OnGraffitiOneStep(data1);
                            brushHandler.ClearCurPaintObj();
                        }
                    }
                    else
                    {
                        if (OnGraffitiOneStep != null && board != null)
                        {
                            if (curData.Board == board)
                            {
                                curData.NewData = curData.Board.GetTextureBytes();
                                OnGraffitiOneStep(curData);
                                brushHandler.ClearCurPaintObj();
                            }
                            else
                            {
                                curData.NewData = curData.Board.GetTextureBytes();
                                OnGraffitiOneStep(curData);

                                VLGraffitiPaintData data1 = new VLGraffitiPaintData();
                                data1.Board = board;
                                data1.NewData = board.GetTextureBytes();
                                data1.OldData = data1.NewData;
                                OnGraffitiOneStep(data1);
                                brushHandler.ClearCurPaintObj();
                            }
                        }
                        curData = null;
                    }
                }
            }
        }

        /// <summary>
        /// Start snapshot of the current stroke; reset once its stroke ends, so a later stroke
        /// with no new snapshot does not reuse it.
        /// </summary>
        VLGraffitiPaintData curData;

        /// <summary>
        /// Matches by Paintable reference; returns null when the brush's object is not one of these
        /// boards.
        /// </summary>
        VLTextureDrawingBoard GetBoardByObject(P3D_Paintable paintable)
        {
            VLTextureDrawingBoard board = null;
            foreach (var temp in boards)
            {
                if (temp.Value.Paintable == paintable)
                {
                    board = temp.Value;
                    break;
                }

            }
            return board;
        }

        /// <summary>
        /// Writes every board in the map, keyed by GUID.
        /// </summary>
        public bool Save(string path)
        {
            return VLGraffitiPaintUtils.SaveGraffitiData(boards, path);
        }

        /// <summary>
        /// Replaces the cache with whatever was read, even when it is empty, and returns true only
        /// for a non-null cache with at least one entry. No board is touched here; the cached bytes
        /// are applied when boards are created later.
        /// </summary>
        public bool Load(string path)
        {
            cachDatas = VLGraffitiPaintUtils.LoadGraffitiData(path);
            if (cachDatas != null && cachDatas.Count > 0)
            {
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Creates a button for each listed object whose GUID has cached bytes, so saved graffiti
        /// can be reopened. Each new button replaces the dictionary entry under its GUID. Nothing
        /// happens before Load or for an empty list.
        /// </summary>
        public void InitPaintingBtns(List<VLGraffitiPaintObjectInfo> objList, Canvas mainCanvas)
        {
            if (objList == null || objList.Count == 0)
            {
                return;
            }

            if (cachDatas != null)
            {
                foreach (var item in cachDatas)
                {
                    foreach (var temp in objList)
                    {
                        if (temp.GUID.Equals(item.Key))
                        {
                            VL_FollowObjectButton objBtn = CreateFollowObjectButton(temp.gameObject, item.Key, mainCanvas);
                            if (objBtn)
                            {
                                followObjectButtons[item.Key] = objBtn;
                            }
                        }
                    }

                }
            }
        }



        /// <summary>
        /// Returns null without a canvas or when the prefab lacks VL_FollowObjectButton. The GUID
        /// is kept in ParamValue, which OnBtnDelete and OnBtnShow read back through ToString.
        /// </summary>
        private VL_FollowObjectButton CreateFollowObjectButton(GameObject target, string parm, Canvas mainCanvas)
        {
            if (mainCanvas == null)
            {
                return null;
            }

            // The container is made once, anchored at the canvas's zero corner and placed first
            // among its siblings, so it draws beneath the canvas's other UI.
            if (btnContainer == null)
            {
                GameObject newCon = new GameObject("VL_BtnDrawingBoardOpens");
                RectTransform rect = newCon.AddComponent<RectTransform>();
                if (mainCanvas)
                {
                    newCon.transform.SetParent(mainCanvas.transform, false);
                    btnContainer = newCon.transform;

                    rect.anchorMin = Vector2.zero;
                    rect.anchorMax = Vector2.zero;
                    rect.sizeDelta = Vector2.zero;
                    newCon.transform.localScale = Vector3.one;//set scale to fit all menus
                    newCon.transform.SetAsFirstSibling();
                }
            }

            GameObject btn = GameObject.Instantiate(ResourceLoaderHelper.Instance.LoadAssetByName<GameObject>("DLLInside/Prefabs/VL_BtnDrawingBoardOpen"));
            btn.transform.SetParent(btnContainer, false);
            VL_FollowObjectButton objBtn = btn.GetComponent<VL_FollowObjectButton>();

            if (objBtn)
            {
                objBtn.SetFollowTarget(target, mainCanvas, true);
                objBtn.ParamValue = parm;
                objBtn.OnActionDelete = OnBtnDelete;
                objBtn.OnActionBtnClick = OnBtnShow;
                //add delete self action to delete label and label parmeters in Dictionary
                objBtn.OnDeleteSelf = VLPaint3D.Core.VLLabelMgr.Instance.OnLabelDeleteSelf;

                return objBtn;
            }
            return null;
        }

        /// <summary>
        /// Boards are hidden first, then each button is hidden with CanShow set to false.
        /// </summary>
        public void HideAll()
        {
            foreach (var btn in boards)
            {
                VLTextureDrawingBoard board = btn.Value as VLTextureDrawingBoard;
                if (board != null)
                {
                    board.Hide();
                }
            }

            foreach (var item in followObjectButtons)
            {
                VL_FollowObjectButton btn = item.Value as VL_FollowObjectButton;
                if (btn)
                {
                    btn.CanShow = false;
                    btn.Hide();
                }
            }
        }

        /// <summary>
        /// All label start to be available to show
        /// </summary>
        public void ShowAllFollowButton()
        {
            foreach (var item in followObjectButtons)
            {
                VL_FollowObjectButton btn = item.Value as VL_FollowObjectButton;
                if (btn)
                {
                    btn.CanShow = true;
                    btn.Show();
                }
            }
        }

        /// <summary>
        /// Both callbacks are detached before the entry is removed, so the manager no longer reacts
        /// to this button.
        /// </summary>
        private void OnBtnDelete(VL_FollowObjectButton item)
        {
            item.OnActionDelete = null;
            item.OnActionBtnClick = null;
            if (followObjectButtons.ContainsKey(item.ParamValue.ToString()))
            {
                followObjectButtons.Remove(item.ParamValue.ToString());
            }
        }

        /// <summary>
        /// An existing board is shown and raised to the top priority. Otherwise a board is built
        /// from the button's follow target and canvas and then shown, with no priority change.
        /// </summary>
        private void OnBtnShow(VL_FollowObjectButton item)
        {
            if (!item)
            {
                return;
            }

            string guid = item.ParamValue.ToString();
            VLTextureDrawingBoard board = GetBoardById(guid);
            if (board != null)
            {
                board.Show();
                SetHighestPriority(guid);
            }
            else
            {
                OnlyCreateDrawingBoard(item.GetFollowTarget(), item.GetCanvas());
                board = GetBoardById(guid);
                if (board != null)
                {
                    board.Show();
                }
            }
        }


        /// <summary>
        /// Returns null when no button exists; a null id makes TryGetValue throw
        /// ArgumentNullException.
        /// </summary>
        public VL_FollowObjectButton GetFollowObjectButton(string id)
        {
            VL_FollowObjectButton item;
            followObjectButtons.TryGetValue(id, out item);
            return item;
        }

        /// <summary>
        /// Set a board to the latest
        /// </summary>
        /// <param name="board"></param>
        private void SetDefaultBoardPriority(VLTextureDrawingBoard board)
        {
            // Uses the current count as the top value, so the board must already be in the map.
            // Its display is moved to the last sibling so it draws over the other boards.
            board.Paintable.priority = boards.Count;
            board.Display.transform.SetAsLastSibling();
        }

        /// <summary>
        /// Boards with a priority greater than the given one all move down by 1
        /// </summary>
        /// <param name="priority"></param>
        private void ReSetBoardPriority(int priority)
        {
            foreach (var board in boards)
            {
                if (board.Value.Paintable.priority > priority)
                {
                    board.Value.Paintable.priority -= 1;
                }
            }
        }

        /// <summary>
        /// Example: with priorities A=1, B=2 and C=3, raising A drops B and C to 1 and 2, then A
        /// gets 3. A missing or empty id does nothing.
        /// </summary>
        public void SetHighestPriority(string id)
        {
            if (string.IsNullOrEmpty(id))
                return;

            VLTextureDrawingBoard board;
            if (!boards.TryGetValue(id, out board))
                return;

            ReSetBoardPriority(board.Paintable.priority);

            SetDefaultBoardPriority(board);
        }

        /// <summary>
        /// Stop Drawing mode for others
        /// </summary>
        public void OnStopPaint()
        {
            if (brushHandler)
            {
                brushHandler.OnStopPaint();
            }
        }

        /// <summary>
        /// Resume Drawing mode
        /// </summary>
        public void OnResumePaint()
        {
            if (brushHandler)
            {
                brushHandler.OnResumePaint();
            }
        }
    }

}
