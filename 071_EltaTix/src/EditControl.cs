/*
 * Handles edit-mode input for the slide editor through one shared instance. While the mode is
 * active, it listens for keyboard, mouse, parse and undo/redo events, and it removes the same
 * listeners on exit. Key events are tested against named shortcut functions in a fixed else-if
 * chain, so only the first match runs. Moves, rotations and resizes are wrapped in a
 * before-snapshot and an undo record. A right click builds a context menu from the type of the
 * selected items and the text-input focus state. Ctrl plus middle-scroll pushes the selection
 * along Z, and every undo-stack event recomputes the dirty flag of the file that owns the stack.
 */
using Autofac;
using SylaTec;
using SylaTec.LO;
using SylaTec.UndoRedoOperations;
using GalroRo;
using PriviZo.Clipboard;
using PriviZo.DataProvider.BaseData;
using PriviZo.FlyingText3D;
using PriviZo.FlyingText3D.ItemText;
using PriviZo.InputEvent;
using PriviZo.Model;
using MultiLanguage;
using PriviZo.PPTFile;
using PriviZo.PPTPage;
using PriviZo.PPTParse;
using PriviZo.ShapeComponent;
using PriviZo.Statistic;
using PriviZo.ThreeDChart;
using PriviZo.UndoRedo;
using PriviZo.WordCloud;
using EltaTix.UndoRedoOperations;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using PriviZo.DynamicNumber;
using _3DPPT_IMAGE;
using HeadFoot;
using PriviZo.Hyperlink;
using PriviZo.Form;
using PriviZo.MediaComponent;
using System;
using static BasicOperation.SelectionManager;
using System.Linq;
using BasicOperation;
using EMouseEvent = PriviZo.InputEvent.EMouseEvent;
using EMouseKey = PriviZo.InputEvent.EMouseKey;

namespace EltaTix
{
    /// <summary>
    /// The edit-mode state control. EnterControl and ExitControl must be called in pairs, because
    /// each listener added on entry is removed only on exit. Entering twice without an exit would
    /// register every handler twice, so each key press or right click would be handled twice.
    /// </summary>
    public class EditControl : StateControlBase
    {
        /// <summary>
        /// Created lazily on first access to Instance and kept for the life of the process.
        /// </summary>
        private static EditControl instance = null;
        /// <summary>
        /// Lock object used only by the Instance getter, so that construction is serialised when
        /// two threads reach a null instance at the same time.
        /// </summary>
        private static object locker = new object();
        public static EditControl Instance
        {
            get
            {
                // The first null test lets later reads skip the lock once the instance exists. The
                // second test, inside the lock, stops a thread that was waiting on the lock from
                // building a second instance after another thread already built one.
                if (instance == null)
                {
                    lock (locker)
                    {
                        if (instance == null)
                        {
                            instance = new EditControl();
                        }
                    }
                }
                return instance;
            }
        }
        public bool isEnterEdit = true;
        /// <summary>
        /// The constructor is private, so Instance is the only way to obtain the object and the
        /// double-checked getter is the only place it is created.
        /// </summary>
        private EditControl()
        {

        }
        /// <summary>
        /// Activates edit mode. The base state is entered first, then the companion
        /// EditActionControl, then the keyboard, parse, mouse and undo/redo listeners. The last
        /// step runs the header/footer refresh once so that pages already loaded show their time
        /// fields without waiting for an event.
        /// </summary>
        public override void EnterControl()
        {
            base.EnterControl();
            EditActionControl.Instance.EnterControl();
            KeyboardInputControl.Instance.AddResponseKeyboardTarget(OnKeyboardEventListener);
            LOParseManager.Instance.OnParsePagesInsertCompletedEvent += Instance_OnParsePagesInsertCompletedEvent;
            LOParseManager.Instance.OnParseCompletedEvent += Instance_OnParseCompletedEvent;
            // The right-button listener fires on button release, not press, so the context menu
            // opens after a completed click. Middle-button scrolling drives the Z-axis adjustment.
            MouseManager.Instance.AddMouseEventListener(EMouseEvent.Up, EMouseKey.Right, OnMouseRightClickUp);
            MouseManager.Instance.AddMouseEventListener(EMouseEvent.Scrolling, EMouseKey.Middle, OnMouseMiddleScrolling);
            // All four undo-manager events are routed to handlers that apply the same dirty-flag
            // rule, so the save state tracks every change to an undo stack.
            UndoRedoManager.Instance.OnOperationAdded += Instance_OnOperationAdded;
            UndoRedoManager.Instance.OnRedoCompeleted += Instance_OnRedoCompeleted;
            UndoRedoManager.Instance.OnUndoCompeleted += Instance_OnUndoCompeleted;
            UndoRedoManager.Instance.OnUndoRedoStackChanged += Instance_OnUndoRedoStackChanged;
            // This is a direct call, not an event subscription, so it runs exactly once per entry
            // into edit mode.
            Instance_OnSwitchPage();
        }
        /// <summary>
        /// Reverses EnterControl. The keyboard target and the mouse listeners are removed with the
        /// same delegates and the same event and key pairs used to add them. Removal only succeeds
        /// when the registration and removal arguments match exactly.
        /// </summary>
        public override void ExitControl()
        {
            base.ExitControl();
            EditActionControl.Instance.ExitControl();
            KeyboardInputControl.Instance.RemoveResponseKeyboardTarget(OnKeyboardEventListener);
            LOParseManager.Instance.OnParsePagesInsertCompletedEvent -= Instance_OnParsePagesInsertCompletedEvent;
            LOParseManager.Instance.OnParseCompletedEvent -= Instance_OnParseCompletedEvent;
            MouseManager.Instance.RemoveMouseEventListener(EMouseEvent.Up, EMouseKey.Right, OnMouseRightClickUp);
            MouseManager.Instance.RemoveMouseEventListener(EMouseEvent.Scrolling, EMouseKey.Middle, OnMouseMiddleScrolling);
            UndoRedoManager.Instance.OnOperationAdded -= Instance_OnOperationAdded;
            UndoRedoManager.Instance.OnRedoCompeleted -= Instance_OnRedoCompeleted;
            UndoRedoManager.Instance.OnUndoCompeleted -= Instance_OnUndoCompeleted;
            UndoRedoManager.Instance.OnUndoRedoStackChanged -= Instance_OnUndoRedoStackChanged;
        }
        /// <summary>
        /// Dispatches one keyboard event. A null event or simple-player mode does nothing.
        /// Otherwise each shortcut function is asked in turn whether the event matches it, and the
        /// first matching branch runs. Because this is an else-if chain, a key combination that
        /// matches two function names always goes to the earlier one. Most branches record a
        /// statistic even when their guard skips the action, for example F5 on a file with no
        /// pages.
        /// </summary>
        private void OnKeyboardEventListener(KeyboardManager.ResonseInfo eventinfo)
        {
            if (eventinfo != null)
            {
                // In simple-player mode no editing shortcut applies, including save and open, so
                // the method returns before any matching is done.
                if (RunEnvironment.Instance.PlayModeType == PlayModeType.SIMPLEPLAYER)
                {
                    return;
                }
                bool isCtrlPressed = eventinfo.keys.Contains(KeyCode.LeftControl) || eventinfo.keys.Contains(KeyCode.RightControl);
                bool isShiftPressed = eventinfo.keys.Contains(KeyCode.LeftShift) || eventinfo.keys.Contains(KeyCode.RightShift);
                // Playing from the start requires an open file with at least one page. If
                // PageCount is 0, nothing plays, but the F5 statistic is still sent.
                if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.ShowBegin, eventinfo))
                {
                    if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.PageCount > 0)
                    {
                        PlaySwitch.Instance.PlayFromStartPage();
                    }
                    // statisticData is indexed directly by event type, so every StatisticEventType
                    // used in this method needs an entry in that dictionary; a missing key makes
                    // the indexer throw.
                    StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortcutKey_F5]);
                }
                else if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.ShowCurrentPage, eventinfo))
                {
                    // Playing from the current page needs both a file and a selected current page;
                    // either being null skips playback.
                    if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
                    {
                        PlaySwitch.Instance.PlayFromCurrentPage();
                    }
                    StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortcutKey_ShiftF5]);
                }
                else if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.SaveFile, eventinfo)
                    && !DependencyInjection.Container.Resolve<ImageCutEditController>().IsImageCutMode)
                {
                    if (FileManager.Instance.CurrentFile != null)
                    {
                        // A save happens only when the file has unsaved changes or has never been
                        // given a path. Pressing save on a clean file that already has a path does
                        // nothing except record the statistic.
                        if (FileManager.Instance.GetFileIsDirty(FileManager.Instance.CurrentFile) || string.IsNullOrEmpty(FileManager.Instance.CurrentFile.FilePath))
                        {
                            SaveFile.Save(FileManager.Instance.CurrentFile, null, null);
                        }
                    }
                    StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortcutKey_Ctrl_S]);
                }
                else if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.SaveAs, eventinfo))
                {
                    // Save As is not gated on the dirty flag: it runs for any open file, clean or
                    // not.
                    if (FileManager.Instance.CurrentFile != null)
                    {
                        SaveFile.SaveAs(FileManager.Instance.CurrentFile);
                    }
                    StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortcutKey_CtrlShiftS_F12]);
                }
                else if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.OpenFile, eventinfo))
                {
                    // Opens a picker filtered to the supported presentation extensions, with an
                    // empty start location and a localised title. The returned name goes straight
                    // to OpenFile.Open, so handling a cancelled pick is left to that method.
                    string filename = FilePickerUtility.OpenFilePicker(FileExtendHelper.Instance.GetPPTFileFilter(), "", "选择文件");
                    OpenFile.Open(filename, null);
                    StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortcutKey_Ctrl_O]);
                }
                else if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.CreateNewFile, eventinfo))
                {
                    // At most three files may be open at once. With two open, the shortcut creates
                    // a third. With three or more, it shows a localised toast and creates nothing.
                    if (FileManager.Instance.FileCount < 3)
                    {
                        FileManager.Instance.Create(true);
                    }
                    else
                    {
                        DlgToast.ShowToast(MultiLanguageManager.Instance.GetStringByID("Toast_CantOpenMoreFile"));
                    }
                    StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortcutKey_Ctrl_N]);
                }
                else if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.CreateNewPage, eventinfo))
                {
                    if (FileManager.Instance.CurrentFile != null)
                    {
                        // The blank page is inserted directly after the current page. If the
                        // current index is 2, the new page goes in at index 3 and later pages
                        // shift down by one.
                        PageInstance page = FileManager.Instance.CreateBlankPage(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPageIndex + 1);
                        // An undo record is added only when page creation returned a page. The
                        // page is wrapped in a one-element list because UndoRedoPageAdd takes a
                        // list, which lets the same operation type cover multi-page inserts
                        // elsewhere.
                        if (page != null)
                        {
                            List<PageInstance> addPages = new List<PageInstance>();
                            addPages.Add(page);
                            UndoRedoPageAdd opertion = new UndoRedoPageAdd(FileManager.Instance.CurrentFile, addPages);
                            UndoRedoManager.Instance.AddOperation(opertion);
                        }
                    }
                    StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortcutKey_Ctrl_M]);
                }
                else if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.RotateObjectClockwise, eventinfo))
                {
                    // Every transform shortcut uses the same three-step order. SetOldProp records
                    // the current state, the action changes the objects, and SetUndoRedo records
                    // the change. Calling SetUndoRedo without a prior SetOldProp would leave the
                    // undo entry with no fresh before-state to compare against.
                    ShortcutKeysManager.Instance.shorcutControlObj.SetOldProp();
                    ShortcutKeysManager.Instance.shorcutControlObj.RotateObj(GizmoControlType.Rotate);
                    ShortcutKeysManager.Instance.shorcutControlObj.SetUndoRedo();
                    StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortCut_Resource_AltDirectionKey]);
                }
                else if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.RotateObjectAnticlockwise, eventinfo))
                {
                    ShortcutKeysManager.Instance.shorcutControlObj.SetOldProp();
                    // The four rotate branches call the same RotateObj with different flags. The
                    // anticlockwise-named shortcut passes true as the second argument, and the
                    // slow variants add true as the third. Rotation shortcuts do not check
                    // ResponseKeyboard, so they act even when the mouse is over UI.
                    ShortcutKeysManager.Instance.shorcutControlObj.RotateObj(BasicOperation.GizmoControlType.Rotate, true);
                    ShortcutKeysManager.Instance.shorcutControlObj.SetUndoRedo();
                    StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortCut_Resource_AltDirectionKey]);
                }
                else if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.RotateObjectClockwiseSlowly, eventinfo))
                {
                    ShortcutKeysManager.Instance.shorcutControlObj.SetOldProp();
                    ShortcutKeysManager.Instance.shorcutControlObj.RotateObj(BasicOperation.GizmoControlType.Rotate, false, true);
                    ShortcutKeysManager.Instance.shorcutControlObj.SetUndoRedo();
                    // Both slow rotate branches share one statistic type, separate from the one
                    // shared by the two normal-speed rotate branches.
                    StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortCut_Resource_AltCtrlDirectionKey]);
                }
                else if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.RotateObjectAnticlockwiseSlowly, eventinfo))
                {
                    ShortcutKeysManager.Instance.shorcutControlObj.SetOldProp();
                    ShortcutKeysManager.Instance.shorcutControlObj.RotateObj(BasicOperation.GizmoControlType.Rotate, true, true);
                    ShortcutKeysManager.Instance.shorcutControlObj.SetUndoRedo();
                    StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortCut_Resource_AltCtrlDirectionKey]);
                }
                else if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.ChangeRotateDirection, eventinfo))
                {
                    ShortcutKeysManager.Instance.shorcutControlObj.SetOldProp();
                    // Flips the rotation direction on the shortcut control object, bracketed by
                    // the same before and after calls so the change can be undone.
                    ShortcutKeysManager.Instance.shorcutControlObj.ChangeRotateDirection();
                    ShortcutKeysManager.Instance.shorcutControlObj.SetUndoRedo();
                    StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortCut_Resource_CtrlTab]);
                }
                else if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.MoveObjectLeft, eventinfo))
                {
                    // Arrow-key moves run only when ResponseKeyboard allows it, that is, when the
                    // mouse is not over UI and is within the screen. If it refuses, nothing moves
                    // and no statistic is sent, unlike the rotate branches.
                    if (ResponseKeyboard())
                    {
                        ShortcutKeysManager.Instance.shorcutControlObj.SetOldProp();
                        // MoveObj takes a direction enum; the normal-speed branches pass only the
                        // direction and so use the method's default speed.
                        ShortcutKeysManager.Instance.shorcutControlObj.MoveObj(ShortcutControlObj.ShortcutMoveObjDirection.Left);
                        ShortcutKeysManager.Instance.shorcutControlObj.SetUndoRedo();
                        StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortCut_Resource_DirectionKey]);
                    }
                }
                else if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.MoveObjectRight, eventinfo))
                {
                    if (ResponseKeyboard())
                    {
                        ShortcutKeysManager.Instance.shorcutControlObj.SetOldProp();
                        ShortcutKeysManager.Instance.shorcutControlObj.MoveObj(ShortcutControlObj.ShortcutMoveObjDirection.Right);
                        ShortcutKeysManager.Instance.shorcutControlObj.SetUndoRedo();
                        StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortCut_Resource_DirectionKey]);
                    }
                }
                else if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.MoveObjectUp, eventinfo))
                {
                    if (ResponseKeyboard())
                    {
                        ShortcutKeysManager.Instance.shorcutControlObj.SetOldProp();
                        ShortcutKeysManager.Instance.shorcutControlObj.MoveObj(ShortcutControlObj.ShortcutMoveObjDirection.Up);
                        ShortcutKeysManager.Instance.shorcutControlObj.SetUndoRedo();
                        StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortCut_Resource_DirectionKey]);
                    }
                }
                else if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.MoveObjectDown, eventinfo))
                {
                    if (ResponseKeyboard())
                    {
                        ShortcutKeysManager.Instance.shorcutControlObj.SetOldProp();
                        ShortcutKeysManager.Instance.shorcutControlObj.MoveObj(ShortcutControlObj.ShortcutMoveObjDirection.Down);
                        ShortcutKeysManager.Instance.shorcutControlObj.SetUndoRedo();
                        StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortCut_Resource_DirectionKey]);
                    }
                }
                else if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.MoveObjectLeftSlowly, eventinfo))
                {
                    if (ResponseKeyboard())
                    {
                        ShortcutKeysManager.Instance.shorcutControlObj.SetOldProp();
                        // The slow move variants pass true as the second argument of MoveObj and
                        // report a separate statistic type from the normal-speed moves.
                        ShortcutKeysManager.Instance.shorcutControlObj.MoveObj(ShortcutControlObj.ShortcutMoveObjDirection.Left, true);
                        ShortcutKeysManager.Instance.shorcutControlObj.SetUndoRedo();
                        StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortCut_Resource_CtrlDirectionKey]);
                    }
                }
                else if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.MoveObjectRightSlowly, eventinfo))
                {
                    if (ResponseKeyboard())
                    {
                        ShortcutKeysManager.Instance.shorcutControlObj.SetOldProp();
                        ShortcutKeysManager.Instance.shorcutControlObj.MoveObj(ShortcutControlObj.ShortcutMoveObjDirection.Right, true);
                        ShortcutKeysManager.Instance.shorcutControlObj.SetUndoRedo();
                        StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortCut_Resource_CtrlDirectionKey]);
                    }
                }
                else if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.MoveObjectUpSlowly, eventinfo))
                {
                    if (ResponseKeyboard())
                    {
                        ShortcutKeysManager.Instance.shorcutControlObj.SetOldProp();
                        ShortcutKeysManager.Instance.shorcutControlObj.MoveObj(ShortcutControlObj.ShortcutMoveObjDirection.Up, true);
                        ShortcutKeysManager.Instance.shorcutControlObj.SetUndoRedo();
                        StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortCut_Resource_CtrlDirectionKey]);
                    }
                }
                else if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.MoveOjbectDownSlowly, eventinfo))
                {
                    if (ResponseKeyboard())
                    {
                        ShortcutKeysManager.Instance.shorcutControlObj.SetOldProp();
                        ShortcutKeysManager.Instance.shorcutControlObj.MoveObj(ShortcutControlObj.ShortcutMoveObjDirection.Down, true);
                        ShortcutKeysManager.Instance.shorcutControlObj.SetUndoRedo();
                        StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortCut_Resource_CtrlDirectionKey]);
                    }
                }
                else if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.ExpandWidthEqualRatio, eventinfo))
                {
                    if (ResponseKeyboard())
                    {
                        ShortcutKeysManager.Instance.shorcutControlObj.SetOldProp();
                        // Width is changed by scaling from both the right and left middle handles
                        // in turn, so the object grows on both sides. The second argument is the
                        // slow flag (false here) and the third selects expand (true) or shrink
                        // (false). Both ScaleObj calls sit between one SetOldProp and one
                        // SetUndoRedo, so the two-sided resize undoes as one step.
                        ShortcutKeysManager.Instance.shorcutControlObj.ScaleObj(GizmoOperateDirection.MiddleRight, false, true);
                        ShortcutKeysManager.Instance.shorcutControlObj.ScaleObj(GizmoOperateDirection.MiddleLeft, false, true);
                        ShortcutKeysManager.Instance.shorcutControlObj.SetUndoRedo();
                        StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortCut_Resource_ShiftlDirectionKey]);
                    }
                }
                else if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.ShrinkWidthEqualRatio, eventinfo))
                {
                    if (ResponseKeyboard())
                    {
                        ShortcutKeysManager.Instance.shorcutControlObj.SetOldProp();
                        // Same as the widening branch, with the third argument false, so both
                        // middle handles scale inward.
                        ShortcutKeysManager.Instance.shorcutControlObj.ScaleObj(GizmoOperateDirection.MiddleRight, false, false);
                        ShortcutKeysManager.Instance.shorcutControlObj.ScaleObj(GizmoOperateDirection.MiddleLeft, false, false);
                        ShortcutKeysManager.Instance.shorcutControlObj.SetUndoRedo();
                        StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortCut_Resource_ShiftlDirectionKey]);
                    }
                }
                else if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.ExpandHeightEqualRatio, eventinfo))
                {
                    if (ResponseKeyboard())
                    {
                        ShortcutKeysManager.Instance.shorcutControlObj.SetOldProp();
                        // Height uses the upper-centre and lower-centre handles instead of the
                        // side handles; otherwise the argument rules match the width branches.
                        ShortcutKeysManager.Instance.shorcutControlObj.ScaleObj(GizmoOperateDirection.UpperCenter, false, true);
                        ShortcutKeysManager.Instance.shorcutControlObj.ScaleObj(GizmoOperateDirection.LowerCenter, false, true);
                        ShortcutKeysManager.Instance.shorcutControlObj.SetUndoRedo();
                        StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortCut_Resource_ShiftlDirectionKey]);
                    }
                }
                else if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.ShrinkHeightEqualRatio, eventinfo))
                {
                    if (ResponseKeyboard())
                    {
                        ShortcutKeysManager.Instance.shorcutControlObj.SetOldProp();
                        ShortcutKeysManager.Instance.shorcutControlObj.ScaleObj(GizmoOperateDirection.UpperCenter, false, false);
                        ShortcutKeysManager.Instance.shorcutControlObj.ScaleObj(GizmoOperateDirection.LowerCenter, false, false);
                        ShortcutKeysManager.Instance.shorcutControlObj.SetUndoRedo();
                        StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortCut_Resource_ShiftlDirectionKey]);
                    }
                }
                else if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.ExpandWidthEqualRatioSlowly, eventinfo))
                {
                    if (ResponseKeyboard())
                    {
                        ShortcutKeysManager.Instance.shorcutControlObj.SetOldProp();
                        // The slow resize branches pass true as the second ScaleObj argument.
                        // Otherwise they pair the same handles as the normal-speed branches and
                        // report a separate Ctrl+Shift statistic type.
                        ShortcutKeysManager.Instance.shorcutControlObj.ScaleObj(GizmoOperateDirection.MiddleRight, true, true);
                        ShortcutKeysManager.Instance.shorcutControlObj.ScaleObj(GizmoOperateDirection.MiddleLeft, true, true);
                        ShortcutKeysManager.Instance.shorcutControlObj.SetUndoRedo();
                        StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortCut_Resource_CtrlShiftlDirectionKey]);
                    }
                }
                else if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.ShrinkWidthEqualRatioSlowly, eventinfo))
                {
                    if (ResponseKeyboard())
                    {
                        ShortcutKeysManager.Instance.shorcutControlObj.SetOldProp();
                        ShortcutKeysManager.Instance.shorcutControlObj.ScaleObj(GizmoOperateDirection.MiddleRight, true, false);
                        ShortcutKeysManager.Instance.shorcutControlObj.ScaleObj(GizmoOperateDirection.MiddleLeft, true, false);
                        ShortcutKeysManager.Instance.shorcutControlObj.SetUndoRedo();
                        StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortCut_Resource_CtrlShiftlDirectionKey]);
                    }
                }
                else if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.ExpandHeightEqualRatioSlowly, eventinfo))
                {
                    if (ResponseKeyboard())
                    {
                        ShortcutKeysManager.Instance.shorcutControlObj.SetOldProp();
                        ShortcutKeysManager.Instance.shorcutControlObj.ScaleObj(GizmoOperateDirection.UpperCenter, true, true);
                        ShortcutKeysManager.Instance.shorcutControlObj.ScaleObj(GizmoOperateDirection.LowerCenter, true, true);
                        ShortcutKeysManager.Instance.shorcutControlObj.SetUndoRedo();
                        StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortCut_Resource_CtrlShiftlDirectionKey]);
                    }
                }
                else if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.ShrinkHeightEqualRatioSlowly, eventinfo))
                {
                    if (ResponseKeyboard())
                    {
                        ShortcutKeysManager.Instance.shorcutControlObj.SetOldProp();
                        ShortcutKeysManager.Instance.shorcutControlObj.ScaleObj(GizmoOperateDirection.UpperCenter, true, false);
                        ShortcutKeysManager.Instance.shorcutControlObj.ScaleObj(GizmoOperateDirection.LowerCenter, true, false);
                        ShortcutKeysManager.Instance.shorcutControlObj.SetUndoRedo();
                        StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortCut_Resource_CtrlShiftlDirectionKey]);
                    }
                }
                else if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.SelectTextToObj, eventinfo))
                {
                    // Acts only when exactly one non-null item is selected and it is a text item.
                    // If that item's text input currently has focus, the input is deactivated. In
                    // every other case the key is consumed without effect.
                    List<BaseInstance> items = DependencyInjection.Container.Resolve<ItemSelection>().GetSelectedItems();
                    if (items != null && items.Count == 1 && items[0] != null)
                    {
                        BaseInstance item = items[0];
                        if (item is ItemText)
                        {
                            if (Text3DInputUtility.Instance.isFocus)
                            {
                                Text3DInputUtility.Instance.DeactivateInput();
                            }
                        }
                    }
                }
                else if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.SelectObjToText, eventinfo))
                {
                    List<BaseInstance> items = DependencyInjection.Container.Resolve<ItemSelection>().GetSelectedItems();
                    if (items != null && items.Count == 1 && items[0] != null)
                    {
                        BaseInstance item = items[0];
                        if (item is ItemText)
                        {
                            // Opening the input is skipped when the main dialog holds focus or an
                            // input is already active; the return leaves the whole handler at
                            // once. Otherwise the text input is opened for the selected text item
                            // and all of its text is selected, so typing replaces it.
                            if (FocusControl.Instance.CurrentFocus == UIManager.Instance.GetExistDlg<DlgMain>() || Text3DInputUtility.Instance.isFocus)
                                return;
                            FlyingText3DInput fi = Text3DInputUtility.Instance.ShowInput<FlyingText3DInput>(item as ItemText);
                            fi.SelectAll();
                            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortcutKey_Text_Enter]);
                        }
                    }
                }
                else if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.CopyResourceInMouse, eventinfo))
                {
                    // Pressing the copy-drag combination creates a virtual object on the shortcut
                    // control object. The key-up branch below decides whether that drag ends as a
                    // copy.
                    ShortcutKeysManager.Instance.shorcutControlObj.CreateVirtualGameObject();
                }
                else if (ShortcutKeysManager.Instance.GetShortcutKeysUp(ShortcutKeysManager.ShortcutKeysFunctionName.CopyResourceInMouse, eventinfo))
                {
                    if (eventinfo.isKeyUp
                    && (eventinfo.upKeys.Contains(KeyCode.LeftControl) || eventinfo.upKeys.Contains(KeyCode.RightControl))
                    && eventinfo.keys.Contains(KeyCode.Mouse0))
                    {
                        ShortcutKeysManager.Instance.shorcutControlObj.HideVirtualItem();
                    }
                    else if (eventinfo.isKeyUp
                    && eventinfo.upKeys.Contains(KeyCode.Mouse0)
                    && (eventinfo.keys.Contains(KeyCode.LeftControl) || eventinfo.keys.Contains(KeyCode.RightControl)))
                    {
                        ShortcutKeysManager.Instance.shorcutControlObj.EndDragWithCopy();
                    }
                    else if (eventinfo.isKeyUp
                    && eventinfo.upKeys.Contains(KeyCode.Mouse0)
                    && !(eventinfo.keys.Contains(KeyCode.LeftControl) || eventinfo.keys.Contains(KeyCode.RightControl)))
                    {
                        ShortcutKeysManager.Instance.shorcutControlObj.EndDragWithoutCopy();
                    }
                }
                else if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.ShowNote, eventinfo))
                {
                    // The note shortcut only forwards to the note manager; there is no guard or
                    // statistic here.
                    NoteManager.Instance.KeyBoardShowNote();
                }
            }
        }

        /// <summary>
        /// Gate for the move and resize shortcuts. It first asks EnterAndExitUI whether the pointer
        /// is over UI, and only if not does it test the pointer position against the screen. The
        /// bounds here include the edges, so a pointer at x 0 passes. MouseInScreen uses strict
        /// bounds and would refuse that same position.
        /// </summary>
        private bool ResponseKeyboard()
        {
            bool respond = !DependencyInjection.Container.Resolve<EnterAndExitUI>().mouseHoverUI;
            if (respond)
            {
                Vector2 mousePos = Input.mousePosition;
                // Input.mousePosition is in pixels with the origin at the bottom-left. A pointer
                // at (-5, 300), outside the window to the left, gives false.
                respond = mousePos.x >= 0 && mousePos.y >= 0 && mousePos.x <= Screen.width && mousePos.y <= Screen.height;
            }
            return respond;
        }

        private void Instance_OnParseCompletedEvent(object sender, System.EventArgs e)
        {

        }

        private void Instance_OnParsePagesInsertCompletedEvent(object sender, System.EventArgs e)
        {

        }

        /// <summary>
        /// Builds the right-click context menu for the current selection. The click is ignored in
        /// simple-player mode, when it lands on the UI layer, or while the camera controller is
        /// running. Each branch inside the loop ends with break, so at most one menu is opened.
        /// firstSelectedItem is always list[0], so every pass tests the same item, and a uniform
        /// selection whose type matches no branch opens no menu.
        /// </summary>
        private void OnMouseRightClickUp(MouseManager.ResonseInfo eventinfo)
        {
            if (RunEnvironment.Instance.PlayModeType == PlayModeType.SIMPLEPLAYER)
            {
                return;
            }
            else
            {
                // With no target, objTarget?.layer is null, which never equals LayerId.UI, so
                // clicks on empty space continue and can still open a menu for the current
                // selection.
                if (eventinfo.objTarget?.layer == LayerId.UI || CameraController.Instance.IsRun)
                {
                    return;
                }
                List<BaseInstance> list = DependencyInjection.Container.Resolve<ItemSelection>().GetSelectedItems();
                // An empty or null selection opens nothing; right-clicking with nothing selected
                // shows no menu from this handler.
                if (list != null && list.Count > 0)
                {
                    bool isAllItemSameType = false;
                    // A selection counts as uniform only if every item has the same runtime type
                    // and, for more than one item, all are real items. For example, a text item
                    // plus an image gives false and goes to the generic mixed-selection menu at
                    // the end.
                    isAllItemSameType = IsAllSameItem(list);
                    for (int i = 0; i < list.Count; i++)
                    {
                        BaseInstance firstSelectedItem = list[0];
                        //文本
                        if (isAllItemSameType && firstSelectedItem is ItemText && !Text3DInputUtility.Instance.isFocus)
                        {

                            DlgContextMenu contextMenu = UIManager.Instance.Open<DlgContextMenu>();
                            List<MenuElement> menuItems = new List<MenuElement>();
                            menuItems.Add(new MenuItemCopyItems());
                            menuItems.Add(new MenuItemCutItems());
                            var pasteItems = new MenuItemPasteItems();
                            // Paste is enabled only when the clipboard has content and there is a
                            // current file with a current page to paste into. Otherwise it is
                            // added greyed out through IsActive false, so it still appears. The
                            // same rule is applied in every branch below.
                            if (!ClipboardManager.Instance.IsClipboardEmpty() && FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
                            {

                            }
                            else
                            {
                                pasteItems.IsActive = false;
                            }
                            menuItems.Add(pasteItems);
                            menuItems.Add(new MenuItemDeleteItem());
                            menuItems.Add(new MenuItemSplitLine());
                            // 激活文字编辑
                            menuItems.Add(new MenuItemPrefabWithoutChildMenu(MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_ACTIVETEXTEDIT"), "ContextMenu_TextInput_nor", "ContextMenu_TextInput_dis", list.Count <= 1, () =>
                            {
                                Text3DInputUtility.Instance.ShowInput<FlyingText3DInput>((firstSelectedItem as ItemText));
                                // 输入框获得焦点
                                FocusControl.Instance.SetFocus(firstSelectedItem.Root.transform.GetComponent<FocusItemText>());
                            }));
                            // OnOpenTextBackground is passed as a method group and runs only when
                            // the entry is chosen, not while the menu is built.
                            menuItems.Add(new MenuItemPrefabWithoutChildMenu(MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_TextBackGround"), "ContextMenu_TextBG_nor", "ContextMenu_TextBG_dis", true, OnOpenTextBackground));
                            menuItems.Add(new MenuItemSplitLine());
                            // 自定义动画
                            menuItems.Add(new MenuItemCustomAnimation());
                            menuItems.Add(new MenuItemSplitLine());

                            // Full hyperlink entries need a single selection whose item implements
                            // IHyperlinkInstance. The hover tip is hidden first so it does not
                            // overlap the menu. The link object itself is then taken from
                            // HyperLinkRule, not read from the selected item.
                            if (list.Count <= 1 && firstSelectedItem is IHyperlinkInstance)
                            {
                                //超链接
                                firstSelectedItem.Root.GetComponent<ItemHyperlinkOperation>().HideTip();
                                IHyperlinkInstance hyperlinkInstance = HyperLinkRule.Instance.GetHyperlinkInstance();
                                // When the link has data, the menu offers edit, open, copy and
                                // delete, each followed by a separator, and the hyperlink entry is
                                // built with true. Without data, only the hyperlink entry is
                                // added, built with false.
                                if (hyperlinkInstance != null && hyperlinkInstance.GetHyperlinkData() != null)
                                {
                                    menuItems.Add(new MenuItemHyperlink(true, hyperlinkInstance));
                                    menuItems.Add(new MenuItemSplitLine());
                                    // Open is greyed for a page-switch link unless its switch type
                                    // is SwitchTitlePage. A switch to the title page, a
                                    // non-page-switch link, and any other data type all keep Open
                                    // enabled.
                                    if (hyperlinkInstance.GetHyperlinkData() is HyperlinkSwitchPageData && !(hyperlinkInstance.GetHyperlinkData() as HyperlinkSwitchPageData).SwitchPageType.Equals(HyperlinkSwitchPageType.SwitchTitlePage))
                                    {
                                        var openHyper = new MenuItemHyperlinkOpen(hyperlinkInstance);
                                        openHyper.IsActive = false;
                                        menuItems.Add(openHyper);
                                    }
                                    else
                                    {
                                        menuItems.Add(new MenuItemHyperlinkOpen(hyperlinkInstance));
                                    }
                                    menuItems.Add(new MenuItemSplitLine());

                                    // Copy is greyed for page-switch data and for none data; any
                                    // other hyperlink data type gets an enabled copy entry bound
                                    // to the link.
                                    if (hyperlinkInstance.GetHyperlinkData() is HyperlinkSwitchPageData || hyperlinkInstance.GetHyperlinkData() is HyperlinkNoneData)
                                    {
                                        var copyHyper = new MenuItemHyperlinkCopy();
                                        copyHyper.IsActive = false;
                                        menuItems.Add(copyHyper);
                                    }
                                    else
                                    {
                                        menuItems.Add(new MenuItemHyperlinkCopy(hyperlinkInstance));
                                    }
                                    menuItems.Add(new MenuItemSplitLine());
                                    menuItems.Add(new MenuItemHyperlinkDelete(hyperlinkInstance));
                                }
                                else
                                {
                                    menuItems.Add(new MenuItemHyperlink(false, hyperlinkInstance));
                                }
                            }
                            else
                            {
                                // A multiple selection, or an item without hyperlink support,
                                // still shows the hyperlink entry, greyed out and built with the
                                // parameterless constructor.
                                MenuItemHyperlink menuItemHyperlink = new MenuItemHyperlink();
                                menuItemHyperlink.IsActive = false;
                                menuItems.Add(menuItemHyperlink);
                            }
                            menuItems.Add(new MenuItemSplitLine());
                            // Reset is always present; it is enabled or greyed depending on
                            // ResetItemManager.CanResetItem at the moment the menu is built.
                            if (ResetItemManager.Instance.CanResetItem)
                            {
                                menuItems.Add(new MenuItemResetItem());
                            }
                            else
                            {
                                MenuItemResetItem menuItemResetItem = new MenuItemResetItem();
                                menuItemResetItem.IsActive = false;
                                menuItems.Add(menuItemResetItem);
                            }
                            // The dialog was opened before its entries existed; CreateMenu fills
                            // it from the finished list, and the order of the adds is the order on
                            // screen.
                            contextMenu.CreateMenu(menuItems);
                            break;
                        }
                        //文字输入框
                        else if (isAllItemSameType && firstSelectedItem is ItemText && Text3DInputUtility.Instance.isFocus)
                        {
                            DlgContextMenu contextMenu = UIManager.Instance.Open<DlgContextMenu>();
                            List<MenuElement> menuItems = new List<MenuElement>();
                            // 复制文字：如果选择没有有选中文本则为禁用状态（灰色）
                            if (!Text3DInputUtility.Instance.input.hasSelection)
                            {
                                MenuItemCopyText menuItemCopyText = new MenuItemCopyText();
                                menuItemCopyText.IsActive = false;
                                menuItems.Add(menuItemCopyText);

                                MenuItemCutText menuItemCutText = new MenuItemCutText();
                                menuItemCutText.IsActive = false;
                                menuItems.Add(menuItemCutText);
                            }
                            else if (Text3DInputUtility.Instance.input.hasSelection)
                            {
                                menuItems.Add(new MenuItemCopyText());
                                menuItems.Add(new MenuItemCutText());
                            }
                            // 粘贴文字：如果剪切板中没有可复制的文本则为禁用状态（灰色）
                            var pasteItems = new MenuItemPasteText();
                            if (!ClipboardManager.Instance.IsClipboardEmpty() && FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
                            {

                            }
                            else
                            {
                                pasteItems.IsActive = false;
                            }
                            menuItems.Add(pasteItems);
                            menuItems.Add(new MenuItemSplitLine());
                            // The end-edit entry is always enabled, and its callback deactivates
                            // the text input.
                            menuItems.Add(new MenuItemPrefabWithoutChildMenu(MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_DISABLETEXTEDIT"), "ContextMenu_EndTextInput_nor", "ContextMenu_EndTextInput_dis", true, () =>
                            {
                                // 停止输入文字
                                Text3DInputUtility.Instance.DeactivateInput();
                            }));

                            menuItems.Add(new MenuItemPrefabWithoutChildMenu(MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_TextBackGround"), "ContextMenu_TextBG_nor", "ContextMenu_TextBG_dis", true, OnOpenTextBackground));
                            menuItems.Add(new MenuItemSplitLine());
                            // 自定义动画
                            menuItems.Add(new MenuItemCustomAnimation());
                            menuItems.Add(new MenuItemSplitLine());
                            // Unlike the unfocused text branch, this one does not check
                            // IHyperlinkInstance before fetching the hover operation, and it
                            // passes true as the third hyperlink-menu argument. The edit, open,
                            // copy and delete rules are otherwise the same.
                            if (list.Count <= 1)
                            {
                                firstSelectedItem.Root.GetComponent<ItemHyperlinkOperation>().HideTip();
                                IHyperlinkInstance hyperlinkInstance = HyperLinkRule.Instance.GetHyperlinkInstance();
                                if (hyperlinkInstance != null && hyperlinkInstance.GetHyperlinkData() != null)
                                {
                                    menuItems.Add(new MenuItemHyperlink(true, hyperlinkInstance, true));
                                    menuItems.Add(new MenuItemSplitLine());
                                    if (hyperlinkInstance.GetHyperlinkData() is HyperlinkSwitchPageData && !(hyperlinkInstance.GetHyperlinkData() as HyperlinkSwitchPageData).SwitchPageType.Equals(HyperlinkSwitchPageType.SwitchTitlePage))
                                    {
                                        var openHyper = new MenuItemHyperlinkOpen(hyperlinkInstance);
                                        openHyper.IsActive = false;
                                        menuItems.Add(openHyper);
                                    }
                                    else
                                    {
                                        menuItems.Add(new MenuItemHyperlinkOpen(hyperlinkInstance));
                                    }
                                    menuItems.Add(new MenuItemSplitLine());

                                    if (hyperlinkInstance.GetHyperlinkData() is HyperlinkSwitchPageData || hyperlinkInstance.GetHyperlinkData() is HyperlinkNoneData)
                                    {
                                        var copyHyper = new MenuItemHyperlinkCopy();
                                        copyHyper.IsActive = false;
                                        menuItems.Add(copyHyper);
                                    }
                                    else
                                    {
                                        menuItems.Add(new MenuItemHyperlinkCopy(hyperlinkInstance));
                                    }
                                    menuItems.Add(new MenuItemSplitLine());
                                    menuItems.Add(new MenuItemHyperlinkDelete(hyperlinkInstance));
                                }
                                else
                                {
                                    menuItems.Add(new MenuItemHyperlink(false, hyperlinkInstance, true));
                                }
                            }
                            else
                            {
                                MenuItemHyperlink menuItemHyperlink = new MenuItemHyperlink();
                                menuItemHyperlink.IsActive = false;
                                menuItems.Add(menuItemHyperlink);
                            }
                            menuItems.Add(new MenuItemSplitLine());
                            if (ResetItemManager.Instance.CanResetItem)
                            {
                                menuItems.Add(new MenuItemResetItem());
                            }
                            else
                            {
                                MenuItemResetItem menuItemResetItem = new MenuItemResetItem();
                                menuItemResetItem.IsActive = false;
                                menuItems.Add(menuItemResetItem);
                            }
                            contextMenu.CreateMenu(menuItems);
                            // After the menu is built, the text shortcut toolbar also opens when
                            // the public setting allows it and the module entry
                            // "EditControl_TextEdit" is active. Its exit type is set to
                            // Immediately, and that is the toolbar's own setting.
                            if (PublicSettingManager.Instance.PublicSettingModel.EnableShortcutToolByRightMenu)
                            {
                                if (ModuleUIManager.Instance.IsItemActive("EditControl_TextEdit"))
                                {
                                    var dlg = UIManager.Instance.Open<DlgTextShortcutTool>();
                                    dlg.exitType = DlgTextShortcutTool.ExitType.Immediately;
                                }
                            }
                            break;
                        }
                        //图片和数学公式
                        else if (isAllItemSameType && (firstSelectedItem is ItemImageComp || firstSelectedItem is ItemMathComp))
                        {
                            DlgContextMenu contextMenu = UIManager.Instance.Open<DlgContextMenu>();
                            List<MenuElement> menuItems = new List<MenuElement>();
                            menuItems.Add(new MenuItemCopyItems());
                            menuItems.Add(new MenuItemCutItems());
                            var pasteItems = new MenuItemPasteItems();
                            if (!ClipboardManager.Instance.IsClipboardEmpty() && FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
                            {

                            }
                            else
                            {
                                pasteItems.IsActive = false;
                            }
                            menuItems.Add(pasteItems);
                            menuItems.Add(new MenuItemDeleteItem());
                            menuItems.Add(new MenuItemSplitLine());
                            // The border entry is added only when the first item is an image;
                            // formulas skip it.
                            if (firstSelectedItem is ItemImageComp)
                            {
                                menuItems.Add(new MenuItemImageBorder());
                            }
                            // Image cutting is offered only when ImageCutEditController reports
                            // exactly one selected item and that item is not a GIF. With two
                            // images selected, or one animated GIF, the entry is left out entirely
                            // rather than greyed.
                            var tempList = ImageCutEditController.GetSelectItemList();
                            if (tempList != null)
                            {
                                if (tempList.Count == 1)
                                {
                                    if (!tempList[0].IsGifImage())
                                    {
                                        menuItems.Add(new MenuItemImageCut());
                                    }
                                }
                            }
                            // 自定义动画
                            menuItems.Add(new MenuItemCustomAnimation());
                            menuItems.Add(new MenuItemSplitLine());
                            // Besides a single hyperlink-capable item, this branch requires the
                            // item's data to be a real item; otherwise the hyperlink entry appears
                            // greyed.
                            if (list.Count <= 1 && firstSelectedItem is IHyperlinkInstance && firstSelectedItem.Data.IsRealItem)
                            {
                                //超链接
                                firstSelectedItem.Root.GetComponent<ItemHyperlinkOperation>().HideTip();
                                IHyperlinkInstance hyperlinkInstance = HyperLinkRule.Instance.GetHyperlinkInstance();
                                if (hyperlinkInstance != null && hyperlinkInstance.GetHyperlinkData() != null)
                                {
                                    menuItems.Add(new MenuItemHyperlink(true, hyperlinkInstance));
                                    menuItems.Add(new MenuItemSplitLine());
                                    if (hyperlinkInstance.GetHyperlinkData() is HyperlinkSwitchPageData && !(hyperlinkInstance.GetHyperlinkData() as HyperlinkSwitchPageData).SwitchPageType.Equals(HyperlinkSwitchPageType.SwitchTitlePage))
                                    {
                                        var openHyper = new MenuItemHyperlinkOpen(hyperlinkInstance);
                                        openHyper.IsActive = false;
                                        menuItems.Add(openHyper);
                                    }
                                    else
                                    {
                                        menuItems.Add(new MenuItemHyperlinkOpen(hyperlinkInstance));
                                    }
                                    menuItems.Add(new MenuItemSplitLine());

                                    if (hyperlinkInstance.GetHyperlinkData() is HyperlinkSwitchPageData || hyperlinkInstance.GetHyperlinkData() is HyperlinkNoneData)
                                    {
                                        var copyHyper = new MenuItemHyperlinkCopy();
                                        copyHyper.IsActive = false;
                                        menuItems.Add(copyHyper);
                                    }
                                    else
                                    {
                                        menuItems.Add(new MenuItemHyperlinkCopy(hyperlinkInstance));
                                    }
                                    menuItems.Add(new MenuItemSplitLine());
                                    menuItems.Add(new MenuItemHyperlinkDelete(hyperlinkInstance));
                                }
                                else
                                {
                                    menuItems.Add(new MenuItemHyperlink(false, hyperlinkInstance));
                                }
                            }
                            else
                            {
                                MenuItemHyperlink menuItemHyperlink = new MenuItemHyperlink();
                                menuItemHyperlink.IsActive = false;
                                menuItems.Add(menuItemHyperlink);
                            }
                            menuItems.Add(new MenuItemSplitLine());
                            if (ResetItemManager.Instance.CanResetItem)
                            {
                                menuItems.Add(new MenuItemResetItem());
                            }
                            else
                            {
                                MenuItemResetItem menuItemResetItem = new MenuItemResetItem();
                                menuItemResetItem.IsActive = false;
                                menuItems.Add(menuItemResetItem);
                            }
                            contextMenu.CreateMenu(menuItems);
                            break;
                        }
                        //照片墙
                        else if (isAllItemSameType && firstSelectedItem is PhotoWallComp)
                        {
                            DlgContextMenu contextMenu = UIManager.Instance.Open<DlgContextMenu>();
                            List<MenuElement> menuItems = new List<MenuElement>();
                            menuItems.Add(new MenuItemCopyItems());
                            menuItems.Add(new MenuItemCutItems());
                            var pasteItems = new MenuItemPasteItems();
                            if (!ClipboardManager.Instance.IsClipboardEmpty() && FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
                            {

                            }
                            else
                            {
                                pasteItems.IsActive = false;
                            }
                            menuItems.Add(pasteItems);
                            menuItems.Add(new MenuItemDeleteItem());
                            menuItems.Add(new MenuItemSplitLine());
                            menuItems.Add(new MenuItemPhotoWallSetting());
                            MenuItemHyperlink menuItemHyperlink = new MenuItemHyperlink();
                            menuItemHyperlink.IsActive = false;
                            menuItems.Add(menuItemHyperlink);
                            menuItems.Add(new MenuItemSplitLine());
                            if (ResetItemManager.Instance.CanResetItem)
                            {
                                menuItems.Add(new MenuItemResetItem());
                            }
                            else
                            {
                                MenuItemResetItem menuItemResetItem = new MenuItemResetItem();
                                menuItemResetItem.IsActive = false;
                                menuItems.Add(menuItemResetItem);
                            }
                            contextMenu.CreateMenu(menuItems);
                            break;
                        }
                        //形状
                        else if (isAllItemSameType && firstSelectedItem is ItemShape2D)
                        {
                            DlgContextMenu contextMenu = UIManager.Instance.Open<DlgContextMenu>();
                            List<MenuElement> menuItems = new List<MenuElement>();
                            menuItems.Add(new MenuItemCopyItems());
                            menuItems.Add(new MenuItemCutItems());

                            var pasteItems = new MenuItemPasteItems();
                            if (!ClipboardManager.Instance.IsClipboardEmpty() && FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
                            {

                            }
                            else
                            {
                                pasteItems.IsActive = false;
                            }
                            menuItems.Add(pasteItems);

                            menuItems.Add(new MenuItemDeleteItem());
                            menuItems.Add(new MenuItemSplitLine());

                            MenuItemShapeFormat formatItem = new MenuItemShapeFormat();
                            formatItem.IsActive = list.Count == 1;
                            menuItems.Add(formatItem);

                            // 自定义动画
                            menuItems.Add(new MenuItemCustomAnimation());

                            if (list.Count <= 1 && firstSelectedItem is IHyperlinkInstance)
                            {
                                //超链接
                                firstSelectedItem.Root.GetComponent<ItemHyperlinkOperation>().HideTip();
                                IHyperlinkInstance hyperlinkInstance = HyperLinkRule.Instance.GetHyperlinkInstance();
                                if (hyperlinkInstance != null && hyperlinkInstance.GetHyperlinkData() != null)
                                {
                                    // The shape branch passes false explicitly as the third
                                    // argument when the link exists, and in the no-data case uses
                                    // the two-argument form.
                                    menuItems.Add(new MenuItemHyperlink(true, hyperlinkInstance, false));
                                    menuItems.Add(new MenuItemSplitLine());
                                    if (hyperlinkInstance.GetHyperlinkData() is HyperlinkSwitchPageData && !(hyperlinkInstance.GetHyperlinkData() as HyperlinkSwitchPageData).SwitchPageType.Equals(HyperlinkSwitchPageType.SwitchTitlePage))
                                    {
                                        var openHyper = new MenuItemHyperlinkOpen(hyperlinkInstance);
                                        openHyper.IsActive = false;
                                        menuItems.Add(openHyper);
                                    }
                                    else
                                    {
                                        menuItems.Add(new MenuItemHyperlinkOpen(hyperlinkInstance));
                                    }
                                    menuItems.Add(new MenuItemSplitLine());

                                    if (hyperlinkInstance.GetHyperlinkData() is HyperlinkSwitchPageData || hyperlinkInstance.GetHyperlinkData() is HyperlinkNoneData)
                                    {
                                        var copyHyper = new MenuItemHyperlinkCopy();
                                        copyHyper.IsActive = false;
                                        menuItems.Add(copyHyper);
                                    }
                                    else
                                    {
                                        menuItems.Add(new MenuItemHyperlinkCopy(hyperlinkInstance));
                                    }
                                    menuItems.Add(new MenuItemSplitLine());
                                    menuItems.Add(new MenuItemHyperlinkDelete(hyperlinkInstance));
                                }
                                else
                                {
                                    menuItems.Add(new MenuItemHyperlink(false, hyperlinkInstance));
                                }
                            }
                            else
                            {
                                MenuItemHyperlink menuItemHyperlink = new MenuItemHyperlink();
                                menuItemHyperlink.IsActive = false;
                                menuItems.Add(menuItemHyperlink);
                            }
                            menuItems.Add(new MenuItemSplitLine());
                            if (ResetItemManager.Instance.CanResetItem)
                            {
                                menuItems.Add(new MenuItemResetItem());
                            }
                            else
                            {
                                MenuItemResetItem menuItemResetItem = new MenuItemResetItem();
                                menuItemResetItem.IsActive = false;
                                menuItems.Add(menuItemResetItem);
                            }
                            contextMenu.CreateMenu(menuItems);
                            break;
                        }
                        //视频
                        else if (isAllItemSameType && firstSelectedItem is ItemVideo)
                        {
                            DlgContextMenu contextMenu = UIManager.Instance.Open<DlgContextMenu>();
                            List<MenuElement> menuItems = new List<MenuElement>();
                            menuItems.Add(new MenuItemCopyItems());
                            menuItems.Add(new MenuItemCutItems());
                            var pasteItems = new MenuItemPasteItems();
                            if (!ClipboardManager.Instance.IsClipboardEmpty() && FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
                            {

                            }
                            else
                            {
                                pasteItems.IsActive = false;
                            }
                            menuItems.Add(pasteItems);
                            menuItems.Add(new MenuItemDeleteItem());
                            menuItems.Add(new MenuItemSplitLine());

                            // 自定义动画
                            menuItems.Add(new MenuItemCustomAnimation());

                            menuItems.Add(new MenuItemSplitLine());
                            menuItems.Add(new MenuItemSplitLine());
                            if (ResetItemManager.Instance.CanResetItem)
                            {
                                menuItems.Add(new MenuItemResetItem());
                            }
                            else
                            {
                                MenuItemResetItem menuItemResetItem = new MenuItemResetItem();
                                menuItemResetItem.IsActive = false;
                                menuItems.Add(menuItemResetItem);
                            }
                            contextMenu.CreateMenu(menuItems);
                            break;
                        }
                        //音频
                        else if (isAllItemSameType && firstSelectedItem is ItemAudio)
                        {
                            DlgContextMenu contextMenu = UIManager.Instance.Open<DlgContextMenu>();
                            List<MenuElement> menuItems = new List<MenuElement>();
                            menuItems.Add(new MenuItemCopyItems());
                            menuItems.Add(new MenuItemCutItems());
                            var pasteItems = new MenuItemPasteItems();
                            if (!ClipboardManager.Instance.IsClipboardEmpty() && FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
                            {

                            }
                            else
                            {
                                pasteItems.IsActive = false;
                            }
                            menuItems.Add(pasteItems);
                            menuItems.Add(new MenuItemDeleteItem());
                            menuItems.Add(new MenuItemSplitLine());

                            // 自定义动画
                            menuItems.Add(new MenuItemCustomAnimation());

                            menuItems.Add(new MenuItemSplitLine());
                            if (ResetItemManager.Instance.CanResetItem)
                            {
                                menuItems.Add(new MenuItemResetItem());
                            }
                            else
                            {
                                MenuItemResetItem menuItemResetItem = new MenuItemResetItem();
                                menuItemResetItem.IsActive = false;
                                menuItems.Add(menuItemResetItem);
                            }
                            contextMenu.CreateMenu(menuItems);
                            break;
                        }
                        //3D模型
                        else if (isAllItemSameType && firstSelectedItem is ItemModel)
                        {
                            // The preview target defaults to the first selected model. If the
                            // pointer hovers over the root of another selected item, that one is
                            // used instead. For example, with three models selected and the
                            // pointer over the second, the second is previewed.
                            ItemModel item = firstSelectedItem as ItemModel;
                            var hoverTarget = SelectionManager.Instance.GetCurrentHoverGameObject();
                            GameObject hotGameObject = hoverTarget != null ? hoverTarget.gameObject : null;
                            if (hotGameObject != null)
                            {
                                for (int j = 0; j < list.Count; j++)
                                {
                                    if (list[j].Root == hotGameObject)
                                    {
                                        item = list[j] as ItemModel;
                                        break;
                                    }
                                }
                            }

                            // The 3D preview dialog is opened and positioned before the context
                            // menu, so both are open together.
                            Dlg3DModelPreview dlg = UIManager.Instance.Open<Dlg3DModelPreview>();
                            dlg.SetPreviewModel(item);

                            dlg.SetPosition();

                            DlgContextMenu contextMenu = UIManager.Instance.Open<DlgContextMenu>();
                            List<MenuElement> menuItems = new List<MenuElement>();
                            menuItems.Add(new MenuItemCopyItems());
                            menuItems.Add(new MenuItemCutItems());
                            var pasteItems = new MenuItemPasteItems();
                            if (!ClipboardManager.Instance.IsClipboardEmpty() && FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
                            {

                            }
                            else
                            {
                                pasteItems.IsActive = false;
                            }
                            menuItems.Add(pasteItems);
                            menuItems.Add(new MenuItemDeleteItem());
                            menuItems.Add(new MenuItemSplitLine());
                            MenuItemResetRotation rotationItem = new MenuItemResetRotation();
                            // Reset rotation is enabled only if HaveRotationChange finds a
                            // rotation change across the whole selection.
                            rotationItem.IsActive = rotationItem.HaveRotationChange(list);
                            menuItems.Add(rotationItem);
                            // 自定义动画
                            menuItems.Add(new MenuItemCustomAnimation());
                            if (list.Count <= 1 && firstSelectedItem is IHyperlinkInstance)
                            {
                                //超链接
                                firstSelectedItem.Root.GetComponent<ItemHyperlinkOperation>().HideTip();
                                IHyperlinkInstance hyperlinkInstance = HyperLinkRule.Instance.GetHyperlinkInstance();
                                if (hyperlinkInstance != null && hyperlinkInstance.GetHyperlinkData() != null)
                                {
                                    menuItems.Add(new MenuItemHyperlink(true, hyperlinkInstance));
                                    menuItems.Add(new MenuItemSplitLine());
                                    if (hyperlinkInstance.GetHyperlinkData() is HyperlinkSwitchPageData && !(hyperlinkInstance.GetHyperlinkData() as HyperlinkSwitchPageData).SwitchPageType.Equals(HyperlinkSwitchPageType.SwitchTitlePage))
                                    {
                                        var openHyper = new MenuItemHyperlinkOpen(hyperlinkInstance);
                                        openHyper.IsActive = false;
                                        menuItems.Add(openHyper);
                                    }
                                    else
                                    {
                                        menuItems.Add(new MenuItemHyperlinkOpen(hyperlinkInstance));
                                    }
                                    menuItems.Add(new MenuItemSplitLine());

                                    if (hyperlinkInstance.GetHyperlinkData() is HyperlinkSwitchPageData || hyperlinkInstance.GetHyperlinkData() is HyperlinkNoneData)
                                    {
                                        var copyHyper = new MenuItemHyperlinkCopy();
                                        copyHyper.IsActive = false;
                                        menuItems.Add(copyHyper);
                                    }
                                    else
                                    {
                                        menuItems.Add(new MenuItemHyperlinkCopy(hyperlinkInstance));
                                    }
                                    menuItems.Add(new MenuItemSplitLine());
                                    menuItems.Add(new MenuItemHyperlinkDelete(hyperlinkInstance));
                                }
                                else
                                {
                                    menuItems.Add(new MenuItemHyperlink(false, hyperlinkInstance));
                                }
                            }
                            else
                            {
                                MenuItemHyperlink menuItemHyperlink = new MenuItemHyperlink();
                                menuItemHyperlink.IsActive = false;
                                menuItems.Add(menuItemHyperlink);
                            }
                            menuItems.Add(new MenuItemSplitLine());
                            if (ResetItemManager.Instance.CanResetItem)
                            {
                                menuItems.Add(new MenuItemResetItem());
                            }
                            else
                            {
                                MenuItemResetItem menuItemResetItem = new MenuItemResetItem();
                                menuItemResetItem.IsActive = false;
                                menuItems.Add(menuItemResetItem);
                            }
                            contextMenu.CreateMenu(menuItems);
                            break;
                        }
                        //图表
                        else if (isAllItemSameType && firstSelectedItem is ItemChart)
                        {
                            DlgContextMenu contextMenu = UIManager.Instance.Open<DlgContextMenu>();
                            List<MenuElement> menuItems = new List<MenuElement>();
                            menuItems.Add(new MenuItemCopyItems());
                            menuItems.Add(new MenuItemCutItems());
                            var pasteItems = new MenuItemPasteItems();
                            if (!ClipboardManager.Instance.IsClipboardEmpty() && FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
                            {

                            }
                            else
                            {
                                pasteItems.IsActive = false;
                            }
                            menuItems.Add(pasteItems);
                            menuItems.Add(new MenuItemDeleteItem());
                            menuItems.Add(new MenuItemSplitLine());
                            // 自定义动画
                            menuItems.Add(new MenuItemCustomAnimation());
                            menuItems.Add(new MenuItemChartSetting());
                            menuItems.Add(new MenuItemSplitLine());
                            if (ResetItemManager.Instance.CanResetItem)
                            {
                                menuItems.Add(new MenuItemResetItem());
                            }
                            else
                            {
                                MenuItemResetItem menuItemResetItem = new MenuItemResetItem();
                                menuItemResetItem.IsActive = false;
                                menuItems.Add(menuItemResetItem);
                            }
                            contextMenu.CreateMenu(menuItems);
                            break;
                        }
                        //词云
                        else if (isAllItemSameType && firstSelectedItem is ItemWordCloud)
                        {
                            DlgContextMenu contextMenu = UIManager.Instance.Open<DlgContextMenu>();
                            List<MenuElement> menuItems = new List<MenuElement>();
                            menuItems.Add(new MenuItemCopyItems());
                            menuItems.Add(new MenuItemCutItems());
                            var pasteItems = new MenuItemPasteItems();
                            if (!ClipboardManager.Instance.IsClipboardEmpty() && FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
                            {

                            }
                            else
                            {
                                pasteItems.IsActive = false;
                            }
                            menuItems.Add(pasteItems);
                            menuItems.Add(new MenuItemDeleteItem());
                            menuItems.Add(new MenuItemSplitLine());
                            if (ResetItemManager.Instance.CanResetItem)
                            {
                                menuItems.Add(new MenuItemResetItem());
                            }
                            else
                            {
                                MenuItemResetItem menuItemResetItem = new MenuItemResetItem();
                                menuItemResetItem.IsActive = false;
                                menuItems.Add(menuItemResetItem);
                            }
                            contextMenu.CreateMenu(menuItems);
                            break;
                        }
                        else if (isAllItemSameType && firstSelectedItem is ItemFormComp)
                        {
                            if (!Text3DInputUtility.Instance.isFocus)
                            {
                                //表格
                                DlgContextMenu contextMenu = UIManager.Instance.Open<DlgContextMenu>();
                                List<MenuElement> menuItems = new List<MenuElement>();
                                // Table copy and cut use table-specific menu items, while paste
                                // reuses the generic item paste.
                                menuItems.Add(new MenuItemCopyForm());
                                menuItems.Add(new MenuItemCutForm());
                                var pasteItems = new MenuItemPasteItems();
                                if (!ClipboardManager.Instance.IsClipboardEmpty() && FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
                                {

                                }
                                else
                                {
                                    pasteItems.IsActive = false;
                                }
                                menuItems.Add(pasteItems);
                                ItemFormComp formComp = firstSelectedItem as ItemFormComp;
                                List<FormItem> selectFormItemList = formComp.GetSelectedFormItemList();
                                // Insert-cell and delete row or column entries appear only when
                                // the table reports at least one selected cell. Delete-table
                                // appears in all cases.
                                if (selectFormItemList != null && selectFormItemList.Count > 0)
                                {
                                    menuItems.Add(new MenuItemSplitLine());
                                    menuItems.Add(new MenuItemInsertFormCell());
                                    menuItems.Add(new MenuItemDeleteFormRow());
                                    menuItems.Add(new MenuItemDeleteFormColumn());
                                }
                                menuItems.Add(new MenuItemDeleteForm());
                                menuItems.Add(new MenuItemSplitLine());
                                menuItems.Add(new MenuItemFormSetting());
                                menuItems.Add(new MenuItemSplitLine());
                                // 自定义动画
                                menuItems.Add(new MenuItemCustomAnimation());
                                MenuItemHyperlink menuItemHyperlink = new MenuItemHyperlink();
                                menuItemHyperlink.IsActive = false;
                                menuItems.Add(menuItemHyperlink);
                                menuItems.Add(new MenuItemSplitLine());
                                if (ResetItemManager.Instance.CanResetItem)
                                {
                                    menuItems.Add(new MenuItemResetItem());
                                }
                                else
                                {
                                    MenuItemResetItem menuItemResetItem = new MenuItemResetItem();
                                    menuItemResetItem.IsActive = false;
                                    menuItems.Add(menuItemResetItem);
                                }
                                contextMenu.CreateMenu(menuItems);
                                break;
                            }
                            else
                            {
                                //表格编辑模式
                                DlgContextMenu contextMenu = UIManager.Instance.Open<DlgContextMenu>();
                                // In cell-editing mode, copy and cut are greyed unless the active
                                // input has a text selection. Cell insert and row or column delete
                                // are always listed here, whatever the cell selection.
                                List<MenuElement> menuItems = new List<MenuElement>();
                                // 复制文字：如果选择没有有选中文本则为禁用状态（灰色）
                                if (!Text3DInputUtility.Instance.input.hasSelection)
                                {
                                    MenuItemCopyForm menuItemCopyText = new MenuItemCopyForm();
                                    menuItemCopyText.IsActive = false;
                                    menuItems.Add(menuItemCopyText);

                                    MenuItemCutForm menuItemCutText = new MenuItemCutForm();
                                    menuItemCutText.IsActive = false;
                                    menuItems.Add(menuItemCutText);
                                }
                                else if (Text3DInputUtility.Instance.input.hasSelection)
                                {
                                    menuItems.Add(new MenuItemCopyForm());
                                    menuItems.Add(new MenuItemCutForm());
                                }
                                // 粘贴文字：如果剪切板中没有可复制的文本则为禁用状态（灰色）
                                var pasteItems = new MenuItemPasteText();
                                if (!ClipboardManager.Instance.IsClipboardEmpty() && FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
                                {

                                }
                                else
                                {
                                    pasteItems.IsActive = false;
                                }
                                menuItems.Add(pasteItems);
                                menuItems.Add(new MenuItemSplitLine());
                                menuItems.Add(new MenuItemInsertFormCell());
                                menuItems.Add(new MenuItemDeleteFormRow());
                                menuItems.Add(new MenuItemDeleteFormColumn());
                                menuItems.Add(new MenuItemDeleteForm());
                                menuItems.Add(new MenuItemSplitLine());
                                menuItems.Add(new MenuItemFormSetting());
                                menuItems.Add(new MenuItemSplitLine());
                                menuItems.Add(new MenuItemPrefabWithoutChildMenu(MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_DISABLETEXTEDIT"), "ContextMenu_EndTextInput_nor", "ContextMenu_EndTextInput_dis", true, () =>
                                {
                                    // 停止输入文字
                                    Text3DInputUtility.Instance.DeactivateInput();
                                }));
                                menuItems.Add(new MenuItemSplitLine());
                                // 自定义动画
                                menuItems.Add(new MenuItemCustomAnimation());

                                // The hyperlink section follows the focused-text rules: a single
                                // selection with no IHyperlinkInstance check, and true as the
                                // third argument.
                                if (list.Count <= 1)
                                {
                                    firstSelectedItem.Root.GetComponent<ItemHyperlinkOperation>().HideTip();
                                    IHyperlinkInstance hyperlinkInstance = HyperLinkRule.Instance.GetHyperlinkInstance();
                                    if (hyperlinkInstance != null && hyperlinkInstance.GetHyperlinkData() != null)
                                    {
                                        menuItems.Add(new MenuItemHyperlink(true, hyperlinkInstance, true));
                                        menuItems.Add(new MenuItemSplitLine());
                                        if (hyperlinkInstance.GetHyperlinkData() is HyperlinkSwitchPageData && !(hyperlinkInstance.GetHyperlinkData() as HyperlinkSwitchPageData).SwitchPageType.Equals(HyperlinkSwitchPageType.SwitchTitlePage))
                                        {
                                            var openHyper = new MenuItemHyperlinkOpen(hyperlinkInstance);
                                            openHyper.IsActive = false;
                                            menuItems.Add(openHyper);
                                        }
                                        else
                                        {
                                            menuItems.Add(new MenuItemHyperlinkOpen(hyperlinkInstance));
                                        }
                                        menuItems.Add(new MenuItemSplitLine());

                                        if (hyperlinkInstance.GetHyperlinkData() is HyperlinkSwitchPageData || hyperlinkInstance.GetHyperlinkData() is HyperlinkNoneData)
                                        {
                                            var copyHyper = new MenuItemHyperlinkCopy();
                                            copyHyper.IsActive = false;
                                            menuItems.Add(copyHyper);
                                        }
                                        else
                                        {
                                            menuItems.Add(new MenuItemHyperlinkCopy(hyperlinkInstance));
                                        }
                                        menuItems.Add(new MenuItemSplitLine());
                                        menuItems.Add(new MenuItemHyperlinkDelete(hyperlinkInstance));
                                    }
                                    else
                                    {
                                        menuItems.Add(new MenuItemHyperlink(false, hyperlinkInstance, true));
                                    }
                                }
                                else
                                {
                                    MenuItemHyperlink menuItemHyperlink = new MenuItemHyperlink();
                                    menuItemHyperlink.IsActive = false;
                                    menuItems.Add(menuItemHyperlink);
                                }
                                menuItems.Add(new MenuItemSplitLine());
                                if (ResetItemManager.Instance.CanResetItem)
                                {
                                    menuItems.Add(new MenuItemResetItem());
                                }
                                else
                                {
                                    MenuItemResetItem menuItemResetItem = new MenuItemResetItem();
                                    menuItemResetItem.IsActive = false;
                                    menuItems.Add(menuItemResetItem);
                                }
                                contextMenu.CreateMenu(menuItems);

                                // As in focused text editing, the text shortcut toolbar may open
                                // alongside this menu under the same setting and module test.
                                if (PublicSettingManager.Instance.PublicSettingModel.EnableShortcutToolByRightMenu)
                                {
                                    if (ModuleUIManager.Instance.IsItemActive("EditControl_TextEdit"))
                                    {
                                        var dlg = UIManager.Instance.Open<DlgTextShortcutTool>();
                                        dlg.exitType = DlgTextShortcutTool.ExitType.Immediately;
                                    }
                                }
                            }
                            // One break serves both table sub-branches, since each has built its
                            // menu by this point.
                            break;
                        }
                        else if (isAllItemSameType && firstSelectedItem is ItemDynamicNumber)
                        {
                            DlgContextMenu contextMenu = UIManager.Instance.Open<DlgContextMenu>();
                            List<MenuElement> menuItems = new List<MenuElement>();
                            menuItems.Add(new MenuItemCopyItems());
                            menuItems.Add(new MenuItemCutItems());
                            var pasteItems = new MenuItemPasteItems();
                            if (!ClipboardManager.Instance.IsClipboardEmpty() && FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
                            {

                            }
                            else
                            {
                                pasteItems.IsActive = false;
                            }
                            menuItems.Add(pasteItems);
                            menuItems.Add(new MenuItemDeleteItem());
                            menuItems.Add(new MenuItemSplitLine());
                            if (ResetItemManager.Instance.CanResetItem)
                            {
                                menuItems.Add(new MenuItemResetItem());
                            }
                            else
                            {
                                MenuItemResetItem menuItemResetItem = new MenuItemResetItem();
                                menuItemResetItem.IsActive = false;
                                menuItems.Add(menuItemResetItem);
                            }
                            contextMenu.CreateMenu(menuItems);
                            break;
                        }
                        else if (!isAllItemSameType)
                        {
                            DlgContextMenu contextMenu = UIManager.Instance.Open<DlgContextMenu>();
                            List<MenuElement> menuItems = new List<MenuElement>();
                            menuItems.Add(new MenuItemCopyItems());
                            menuItems.Add(new MenuItemCutItems());
                            var pasteItems = new MenuItemPasteItems();
                            if (!ClipboardManager.Instance.IsClipboardEmpty() && FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
                            {

                            }
                            else
                            {
                                pasteItems.IsActive = false;
                            }
                            menuItems.Add(pasteItems);
                            menuItems.Add(new MenuItemDeleteItem());
                            menuItems.Add(new MenuItemSplitLine());
                            // 自定义动画
                            menuItems.Add(new MenuItemCustomAnimation());
                            MenuItemHyperlink menuItemHyperlink = new MenuItemHyperlink();
                            menuItemHyperlink.IsActive = false;
                            menuItems.Add(menuItemHyperlink);
                            menuItems.Add(new MenuItemSplitLine());
                            if (ResetItemManager.Instance.CanResetItem)
                            {
                                menuItems.Add(new MenuItemResetItem());
                            }
                            else
                            {
                                MenuItemResetItem menuItemResetItem = new MenuItemResetItem();
                                menuItemResetItem.IsActive = false;
                                menuItems.Add(menuItemResetItem);
                            }
                            contextMenu.CreateMenu(menuItems);
                            break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Returns true when every item has the same runtime type as list[0] and, for each later
        /// item, both it and the first are real items. The list must hold at least one item,
        /// because list[0] is read without a check. A single-item list returns true without
        /// checking IsRealItem, since the loop starts at index 1. For example, two text items where
        /// the second is not real give false.
        /// </summary>
        private bool IsAllSameItem(List<BaseInstance> list)
        {
            bool isAllItemSameType = true;
            BaseInstance item = list[0];
            for (int i = 1; i < list.Count; i++)
            {
                // GetType compares exact runtime types, so a subclass and its base class count as
                // different.
                if (!item.GetType().Equals(list[i].GetType()))
                {
                    isAllItemSameType = false;
                }
                else if (!item.Data.IsRealItem || !list[i].Data.IsRealItem)
                {
                    isAllItemSameType = false;
                }
            }
            return isAllItemSameType;
        }
        /// <summary>
        /// Callback for the text-background entry in both text menus. It opens the text background
        /// dialog with no argument.
        /// </summary>
        void OnOpenTextBackground()
        {
            // 打开文字背景
            UIManager.Instance.Open<DlgTextBackground>();
        }

        // 鼠标滚动调节物体z坐标
        private void OnMouseMiddleScrolling(MouseManager.ResonseInfo eventinfo)
        {
            // Ctrl plus middle-scroll moves the selected items along Z. The move runs only if all
            // of these hold: the selection is non-empty, Ctrl is held (read directly from Input,
            // not from the event), the scroll delta is non-zero, the event is not the end of the
            // scroll, the target is not UI, no modal dialog is open, and the pointer is strictly
            // inside the screen.
            List<BaseInstance> list = DependencyInjection.Container.Resolve<ItemSelection>().GetSelectedItems();
            if (list != null && list.Count > 0 && (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
                && eventinfo.delta.magnitude > 0 && !eventinfo.isEventEnd
                && (eventinfo.objTarget == null || eventinfo.objTarget.layer != LayerId.UI)
                && ModalProxy.Instance.Count == 0 && MouseInScreen())
            {
                // Before-state arrays are captured per item before moving, so undo and the
                // image-cut correction below can compare old with new.
                Vector3[] oldLocalPoss = new Vector3[list.Count]; Vector3[] oldLocalRots = new Vector3[list.Count]; Vector3[] oldLocalScales = new Vector3[list.Count]; float[] oldWidths = new float[list.Count]; float[] oldHeights = new float[list.Count];
                ShortcutAxisMoveGizmoInfo info = new ShortcutAxisMoveGizmoInfo()
                {
                    allObjs = new GameObject[list.Count]
                };
                for (int i = 0; i < list.Count; i++)
                {
                    info.allObjs[i] = list[i].Root.gameObject;
                    var obj = list[i];
                    if (obj != null)
                    {
                        oldWidths[i] = obj.Data.Width;
                        oldHeights[i] = obj.Data.Height;
                        // Items whose root has a RectTransform use the laid-out rect size instead
                        // of the data width and height. For example, a data width of 100 is
                        // replaced by a rect width of 120 if layout resized it.
                        if (obj.Root.transform is RectTransform)
                        {
                            oldWidths[i] = (obj.Root.transform as RectTransform).rect.width;
                            oldHeights[i] = (obj.Root.transform as RectTransform).rect.height;
                        }
                        oldLocalPoss[i] = obj.Root.transform.localPosition;
                        // The old rotation and scale come from the item data, while the new values
                        // passed to the undo record are read from the transform.
                        oldLocalRots[i] = obj.Data.LocalRotation;
                        oldLocalScales[i] = obj.Data.LocalScale;
                    }
                }

                info.camera = SylaTec.CameraManager.MainCamera;
                // The first selected object is the gizmo's control object. The screen bounds cover
                // all selected objects, using the 2D gizmo bounds helper.
                info.controlObj = info.allObjs[0];
                info.controlType = GizmoControlType.MoveAlongAxialZ;
                info.screenBounds = GizmoGeneral.GetGizmo2DBounds(new List<GameObject>(info.allObjs), false);
                var axislMove = new ShortcutAxisMove();
                // When a 2D gizmo exists, its MoveStep rect gives the scroll anchor. Corners 0 and
                // 2 of GetWorldCorners are bottom-left and top-right, so their screen-space
                // midpoint is the rect centre. For example, corners at (100,100) and (140,120)
                // give (120,110).
                var gizmoObjs = EasyGizmoManager.Instance.GetGizmo2DObjList();
                if (gizmoObjs != null)
                {
                    var gizmoMonoScript = gizmoObjs[0].GetComponent<MonGizmoScript>();
                    Vector3[] worldCorners = new Vector3[4];
                    gizmoMonoScript.GizmoComponent.MoveStep.GetWorldCorners(worldCorners);
                    Vector2 start = RectTransformUtility.WorldToScreenPoint(BasicOperation.CameraManager.Instance.GizmoCam, worldCorners[0]);
                    Vector2 end = RectTransformUtility.WorldToScreenPoint(BasicOperation.CameraManager.Instance.GizmoCam, worldCorners[2]);
                    info.screenPoint = (start + end) * 0.5f;
                }
                // Scrolling up sets forward to true and scrolling down sets it to false;
                // OnMouseDownEvent then performs a single step in that direction.
                if (eventinfo.isScrollUp)
                {
                    info.forward = true;
                    axislMove.OnMouseDownEvent(info);
                }
                else if (eventinfo.isScrollDown)
                {
                    info.forward = false;
                    axislMove.OnMouseDownEvent(info);
                }

                // After the move, one undo record per changed item is gathered, along with the
                // distinct pages that hold the items.
                List<UndoRedoOperation> uros = new List<UndoRedoOperation>();
                List<PageInstance> pages = new List<PageInstance>();
                for (int i = 0; i < list.Count; i++)
                {
                    if (list[i] is ItemImageComp)
                    {
                        ItemImageComp tempItem = list[i] as ItemImageComp;
                        ItemDataImage tempItemImageData = tempItem.itemDataImage as ItemDataImage;
                        // For images whose cut data string is not empty, the positional change is
                        // passed to the image-cut controller. For example, moving from z 0 to z
                        // 0.5 sends the delta (0, 0, 0.5).
                        if (tempItemImageData != null && tempItemImageData.CutImageData != string.Empty)
                        {
                            Vector3 dragDeltaVector3 = list[i].Root.transform.localPosition - oldLocalPoss[i];
                            DependencyInjection.Container.Resolve<ImageCutEditController>().SaveImageLocalPosAfterDrag(tempItemImageData, dragDeltaVector3);
                        }
                    }
                    // Each record stores old and new position, rotation, scale, width and height.
                    // It is kept only when HaveChange reports a difference, so items that did not
                    // move add nothing.
                    UndoRedoItemModify uro = new UndoRedoItemModify(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, list[i], oldLocalPoss[i], oldLocalRots[i], oldLocalScales[i], oldWidths[i], oldHeights[i], list[i].Root.transform.localPosition, list[i].Root.transform.localEulerAngles, list[i].Root.transform.localScale, list[i].Data.Width, list[i].Data.Height);
                    if (uro.HaveChange())
                    {
                        uros.Add(uro);
                    }
                    // Items on the same page add that page only once, so each affected page is
                    // snapshotted once.
                    PageInstance tempPage = FileManager.Instance.GetPage(list[i]);
                    if (tempPage != null)
                    {
                        if (!pages.Contains(tempPage))
                        {
                            pages.Add(tempPage);
                        }
                    }
                }
                // All item records go into one multi-operation, so a single undo reverts the whole
                // scroll step for every selected item together.
                if (uros.Count > 0)
                {
                    var uroMulti = new UndoRedoMultiOperations(uros);
                    UndoRedoManager.Instance.AddOperation(uroMulti);
                }
                if (pages.Count > 0)
                {
                    // Page snapshots are taken after the move and the undo record, so thumbnails
                    // reflect the new positions.
                    for (int i = 0; i < pages.Count; i++)
                    {
                        SnapshotHelper.SnapshotPage(pages[i]);
                    }
                }
                // The OperateType value is the scroll-down label, the scroll-up label, or an empty
                // string if neither flag is set; the later isScrollUp test wins if both are set.
                Dictionary<string, string> userdata = new Dictionary<string, string>();
                string operation = string.Empty;
                if (eventinfo.isScrollDown)
                {
                    operation = "调远";
                }
                if (eventinfo.isScrollUp)
                {
                    operation = "调近";
                }
                userdata.Add("OperateType", operation);

                StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.statisticData[StatisticEventType.MainStageArea_AdjustItemDistance], userdata);

            }
        }

        /// <summary>
        /// Walks every page of the current file and calls ShowPPTInitSetTime on each header/footer
        /// item. If there is no file or no current page, nothing is done, because the current-page
        /// test is repeated for each page index.
        /// </summary>
        private void Instance_OnSwitchPage()
        {
            if (FileManager.Instance.CurrentFile != null)
            {
                for (int pageindex = 0; pageindex < FileManager.Instance.CurrentFile.PageCount; pageindex++)
                {
                    // Pages are fetched by index from FileManager rather than from the file
                    // itself, and a null page or a page without an item list is skipped.
                    PageInstance pageinstance = FileManager.Instance.GetPage(FileManager.Instance.CurrentFile, pageindex);
                    if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
                    {
                        if (pageinstance != null && pageinstance.ListItems != null)
                        {
                            for (int i = 0; i < pageinstance.ListItems.Count; i++)
                            {
                                BaseInstance item = pageinstance.GetItem(i);
                                if (item != null)
                                {
                                    if (item is ItemHeadFoot)
                                    {
                                        (item as ItemHeadFoot).ShowPPTInitSetTime();
                                    }
                                }
                            }
                        }
                    }

                }
            }
        }

        /// <summary>
        /// After an undo, the stack is mapped back to its owner, and only file-owned stacks are
        /// handled. The file is dirty when the scene record says so or when the recorded operation
        /// count differs from the undo count. For example, with 5 recorded and 5 undoable it stays
        /// clean; one undo leaves 4 undoable and marks it dirty.
        /// </summary>
        private void Instance_OnUndoCompeleted(object sender, UndoEventArgs e)
        {
            object mappingObject = UndoRedoManager.Instance.GetStackMappingObject(e.Stack);
            if (mappingObject is FileInstance)
            {
                FileInstance file = mappingObject as FileInstance;
                int recordCount = FileOperationRecord.Instance.GetRecordCount(file);
                int undoCount = UndoRedoManager.Instance.GetMappingObjectUndoCount(file);
                FileManager.Instance.SetFileIsDirty(file, (FileSceneRecord.Instance.IsDirty(file) || (!(recordCount == undoCount))));
            }
        }

        private void Instance_OnRedoCompeleted(object sender, RedoEventArgs e)
        {
            // Redo applies the same rule as undo, so redoing back to the recorded count clears the
            // dirty flag again, unless the scene record is dirty.
            object mappingObject = UndoRedoManager.Instance.GetStackMappingObject(e.Stack);
            if (mappingObject is FileInstance)
            {
                FileInstance file = mappingObject as FileInstance;
                int recordCount = FileOperationRecord.Instance.GetRecordCount(file);
                int undoCount = UndoRedoManager.Instance.GetMappingObjectUndoCount(file);
                FileManager.Instance.SetFileIsDirty(file, (FileSceneRecord.Instance.IsDirty(file) || (!(recordCount == undoCount))));
            }
        }

        private void Instance_OnOperationAdded(object sender, UndoRedoOpeationAddEventArgs e)
        {
            // A newly added operation raises the undo count. The file becomes dirty as soon as
            // that count differs from the recorded count.
            object mappingObject = UndoRedoManager.Instance.GetStackMappingObject(e.Stack);
            if (mappingObject is FileInstance)
            {
                FileInstance file = mappingObject as FileInstance;
                int recordCount = FileOperationRecord.Instance.GetRecordCount(file);
                int undoCount = UndoRedoManager.Instance.GetMappingObjectUndoCount(file);
                FileManager.Instance.SetFileIsDirty(file, (FileSceneRecord.Instance.IsDirty(file) || (!(recordCount == undoCount))));
            }
        }

        private void Instance_OnUndoRedoStackChanged(object sender, UndoRedoStackChangeEventArgs e)
        {
            // Uses the current stack from the change event, so switching between files recomputes
            // the dirty flag of the file being switched to.
            object mappingObject = UndoRedoManager.Instance.GetStackMappingObject(e.CurrentStack);
            if (mappingObject is FileInstance)
            {
                FileInstance file = mappingObject as FileInstance;
                int recordCount = FileOperationRecord.Instance.GetRecordCount(file);
                int undoCount = UndoRedoManager.Instance.GetMappingObjectUndoCount(file);
                FileManager.Instance.SetFileIsDirty(file, (FileSceneRecord.Instance.IsDirty(file) || (!(recordCount == undoCount))));
            }
        }
        /// <summary>
        /// A strict bounds test: the pointer must lie strictly inside the window, so a pointer at x
        /// 0 or exactly at Screen.width counts as outside. The scroll handler uses this stricter
        /// test, while ResponseKeyboard includes the edges.
        /// </summary>
        private bool MouseInScreen()
        {
            Vector2 mousePos = Input.mousePosition;
            return mousePos.x > 0 && mousePos.x < Screen.width && mousePos.y > 0 && mousePos.y < Screen.height;
        }
    }
}
