/*
 * Keeps one process-wide table that maps each shortcut action to the key chords that trigger it,
 * and answers queries asking whether a given keyboard event satisfies a given action. Init fills
 * the table with built-in defaults and sets the target of an eight-key arrow sequence. The query
 * methods then read that table, and a successful down or held match records the action in
 * LastFunction. Dialogs register through StartShieldShortcutKeys to make every query return false
 * until the last of them calls EndShieldShortcutKeys. Release empties the table, and table queries
 * return false until Init runs again.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using EltaTix;
using PriviZo.InputEvent;

namespace EltaTix
{
    /// <summary>
    /// Singleton reached through Instance. The constructor is private, so no second table can be
    /// made from outside. The table starts empty and every chord test against a missing entry
    /// returns false, so Init has to run before queries give useful answers.
    /// </summary>
    public class ShortcutKeysManager
    {
        /// <summary>
        /// Created lazily by the Instance getter and never reset, so Release and a later Init both
        /// act on this same object and its state.
        /// </summary>
        private static ShortcutKeysManager _instance;

        /// <summary>
        /// Keys of the shortcut table, one per action. Several actions share chords in the
        /// defaults, for example MoveLeft and MoveObjectLeft. The action the caller asks about, not
        /// the keys alone, therefore decides what a press means. MoveCtrlUp and MoveCtrlDown
        /// receive no default entry, so with the built-in table, queries for them return false.
        /// </summary>
        public enum ShortcutKeysFunctionName
        {
            OpenFile,
            CreateNewFile,
            SaveFile,
            SaveAs,
            Undo,
            Redo,
            Copy,
            Paste,
            Cut,
            CreateNewPage,
            ShowBegin,
            ShowCurrentPage,
            ChangePageOrderUp,
            ChangePageOrderDown,
            ExpandRate,
            ShrinkRate,
            NextPage,
            PrevPage,
            TurnToPage,
            EndShow,
            SelectRightCharacter,
            SelectLeftCharcter,
            SelectUpLine,
            SelectDownLine,
            SelectOther,
            SelectObjToText,
            SelectTextToObj,
            SelectAll,
            MoveLeft,
            MoveRight,
            MoveUp,
            MoveDown,
            MoveCtrlUp,
            MoveCtrlDown,
            MoveToLineEnd,
            MoveToLineHead,
            BackSpace,
            Delete,
            Bold,
            UnderLine,
            Italics,
            ChangeLetterCase,
            SubscriptFormat,
            SuperscriptFormat,
            ClearFormat,
            Hyperlink,
            ParagraphCenter,
            ParagraphLeft,
            ParagraphRight,
            ParagraphAlignment,
            ExpandFontSize,
            ShrinkFontSize,
            /// <summary>
            /// Ctrl, Shift, Alt and Esc map to a bare modifier or Escape. Because the chord tests
            /// require an exact key count, Ctrl matches only when a Control key is the only key in
            /// the event.
            /// </summary>
            Ctrl,
            Shift,
            Alt,
            Esc,
            CopyResourceInMouse,
            MoveObjectLeft,
            MoveObjectRight,
            MoveObjectUp,
            MoveObjectDown,
            MoveObjectLeftSlowly,
            MoveObjectRightSlowly,
            MoveObjectUpSlowly,
            MoveOjbectDownSlowly,
            RotateObjectClockwise,
            RotateObjectAnticlockwise,
            RotateObjectClockwiseSlowly,
            RotateObjectAnticlockwiseSlowly,
            ChangeRotateDirection,
            ExpandWidthEqualRatio,
            ShrinkWidthEqualRatio,
            ExpandHeightEqualRatio,
            ShrinkHeightEqualRatio,
            ExpandWidthEqualRatioSlowly,
            ShrinkWidthEqualRatioSlowly,
            ExpandHeightEqualRatioSlowly,
            ShrinkHeightEqualRatioSlowly,
            Return,
            Mouse0Pressed,
            PageViewListNextPage,
            PageViewListPrePage,
            ImmediatelyClose,
            ShowLogViewer,
            TestKeys,
            ShowNote,
            SwitchFile,
            ItemNextPage,
            ItemPrePage,
            ResetItem,
            BrushPointer,
            StartNormalBrushPaint,
            StartEarse
        }

        List<KeyCode> listControlKeys = new List<KeyCode>();
        List<KeyCode> listNormalKeys = new List<KeyCode>();
        KeyCode LastNormalKey = KeyCode.None;

        /// <summary>
        /// Lock object used only while the singleton is created. The table, the sequence buffer and
        /// the shield members are read and written without it.
        /// </summary>
        private static object locker = new object();
        private string _filePath =Path.Combine(UnityEngine.Application.streamingAssetsPath, "ShortcutKeys.json");

        public static ShortcutKeysManager Instance
        {
            get
            {
                // The outer check skips taking the lock once the instance exists, which is the
                // normal case after the first access.
                if (_instance == null)
                {
                    lock (locker)
                    {
                        // Second check inside the lock. Two threads that both saw null at the
                        // outer test are serialized here, and only the first of them creates the
                        // object.
                        if (_instance == null)
                        {
                            _instance = new ShortcutKeysManager();

                        }
                    }
                }
                return _instance;
            }
        }

        private string FilePath { get { return _filePath; } }




        public ShortcutControlObj shorcutControlObj = new ShortcutControlObj();

        /// <summary>
        /// 所有快捷键
        /// </summary>
        private Dictionary<ShortcutKeysFunctionName, List<List<KeyCode>>> ShortcutKeysMap = new Dictionary<ShortcutKeysFunctionName, List<List<KeyCode>>>();

        private ShortcutKeysManager()
        {

        }

        //初始化需要用到的快捷键
        public void Init()
        {
            // Builds the default table first. Entries are written through the indexer, which
            // replaces existing values, so calling Init twice, or again after Release, leaves one
            // chord list per action rather than duplicates.
            SetShortcutKeysMap();
            // Target for GetShortcutCombinationKeysPressed. It is compared position by position,
            // so the order Up, Up, Down, Down, Left, Left, Right, Right matters, unlike the chord
            // tables. The list is rebuilt on each Init, replacing the previous one.
            ShortcutCombinationKeys = new List<KeyCode>()
            {
                KeyCode.UpArrow,KeyCode.UpArrow,KeyCode.DownArrow,KeyCode.DownArrow,KeyCode.LeftArrow,KeyCode.LeftArrow,KeyCode.RightArrow,KeyCode.RightArrow
            };           
        }

        //释放快捷键
        public void Release()
        {
           // Empties the dictionary in place. The object stays, so later queries do not throw;
           // they find no entry for the action and return false. The sequence target, the sequence
           // buffer and the shield list are left as they are.
           ShortcutKeysMap.Clear();
        }

        //初始化快捷键列表
        public void SetShortcutKeysMap()
        {
            // Delegates to the built-in defaults, so after Init the table holds exactly what
            // SetShortcutKeysMapDefault writes.
            SetShortcutKeysMapDefault();
        }

        //从json中读取快捷键列表
        private void LoadKeysJson(string jsonStr)
        {
            ShortcutKeysMap = JsonConvert.DeserializeObject<Dictionary<ShortcutKeysFunctionName, List<List<KeyCode>>>>(jsonStr);
        }

        private void SaveAsJson(string path)
        {
            File.WriteAllText(path, JsonConvert.SerializeObject(ShortcutKeysMap));
        }

        //默认快捷键
        private void SetShortcutKeysMapDefault()
        {
            // Each action's value is a list of alternative chords. The outer list is an OR; each
            // inner list is a set of keys that must all be down together. Order inside an inner
            // list does not affect the down or held tests. Left and right modifiers are distinct
            // KeyCodes, so each accepted side is listed as its own chord.
            try
            {
                ShortcutKeysMap[ShortcutKeysFunctionName.OpenFile] = new List<List<KeyCode>>() {
                    new List<KeyCode>() { KeyCode.LeftControl,KeyCode.O },
                    new List<KeyCode>() { KeyCode.RightControl,KeyCode.O }
                };

                ShortcutKeysMap[ShortcutKeysFunctionName.CreateNewFile] = new List<List<KeyCode>>() {
                    new List<KeyCode>() { KeyCode.LeftControl,KeyCode.N },
                    new List<KeyCode>() { KeyCode.RightControl,KeyCode.N }
                };

                ShortcutKeysMap[ShortcutKeysFunctionName.SaveFile] = new List<List<KeyCode>>(){
                    new List<KeyCode>() { KeyCode.LeftControl,KeyCode.S },
                    new List<KeyCode>() { KeyCode.RightControl,KeyCode.S }
                };

                // Three-key chords. The down and held tests require the event's key count to equal
                // the chord's, so Ctrl+Shift+S does not also satisfy SaveFile, whose chords have
                // two keys. F12 alone is a further alternative.
                ShortcutKeysMap[ShortcutKeysFunctionName.SaveAs] = new List<List<KeyCode>>()
                {
                     new List<KeyCode>() { KeyCode.LeftControl,KeyCode.S,KeyCode.LeftShift },
                     new List<KeyCode>() { KeyCode.RightControl,KeyCode.S,KeyCode.LeftShift },
                     new List<KeyCode>() { KeyCode.RightControl,KeyCode.LeftShift,KeyCode.S },
                     new List<KeyCode>() { KeyCode.RightControl,KeyCode.RightShift,KeyCode.S },
                     new List<KeyCode>() { KeyCode.F12 }
                };

                ShortcutKeysMap[ShortcutKeysFunctionName.Undo] = new List<List<KeyCode>>() {
                    new List<KeyCode>() { KeyCode.LeftControl,KeyCode.Z },
                    new List<KeyCode>() { KeyCode.RightControl,KeyCode.Z }
                };

                ShortcutKeysMap[ShortcutKeysFunctionName.Redo] = new List<List<KeyCode>>() {
                    new List<KeyCode>() { KeyCode.LeftControl,KeyCode.Y },
                    new List<KeyCode>() { KeyCode.RightControl,KeyCode.Y }
                };

                ShortcutKeysMap[ShortcutKeysFunctionName.Copy] = new List<List<KeyCode>>() {
                    new List<KeyCode>() { KeyCode.LeftControl,KeyCode.C },
                    new List<KeyCode>() { KeyCode.RightControl,KeyCode.C }
                };

                ShortcutKeysMap[ShortcutKeysFunctionName.Paste] = new List<List<KeyCode>>() {
                    new List<KeyCode>() { KeyCode.LeftControl,KeyCode.V },
                    new List<KeyCode>() { KeyCode.RightControl,KeyCode.V }
                };

                ShortcutKeysMap[ShortcutKeysFunctionName.Cut] = new List<List<KeyCode>>(){
                    new List<KeyCode>() { KeyCode.LeftControl,KeyCode.X },
                    new List<KeyCode>() { KeyCode.RightControl,KeyCode.X }
                };

                ShortcutKeysMap[ShortcutKeysFunctionName.CreateNewPage] = new List<List<KeyCode>>() {
                    new List<KeyCode>() { KeyCode.LeftControl,KeyCode.M },
                    new List<KeyCode>() { KeyCode.RightControl,KeyCode.M }
                };

                // F5 alone matches here. Shift+F5 is a two-key event, so it fails this one-key
                // chord on count and reaches only ShowCurrentPage below.
                ShortcutKeysMap[ShortcutKeysFunctionName.ShowBegin] = new List<List<KeyCode>>() {
                    new List<KeyCode>() { KeyCode.F5 }
                };

                ShortcutKeysMap[ShortcutKeysFunctionName.ShowCurrentPage] = new List<List<KeyCode>>() {
                    new List<KeyCode>() { KeyCode.LeftShift,KeyCode.F5 },
                    new List<KeyCode>() { KeyCode.RightShift,KeyCode.F5 }
                };

                ShortcutKeysMap[ShortcutKeysFunctionName.ChangePageOrderUp] = new List<List<KeyCode>>() {
                    new List<KeyCode>() { KeyCode.LeftControl,KeyCode.UpArrow },
                    new List<KeyCode>() { KeyCode.RightControl,KeyCode.UpArrow }
                };

                ShortcutKeysMap[ShortcutKeysFunctionName.ChangePageOrderDown] = new List<List<KeyCode>>() {
                    new List<KeyCode>() { KeyCode.LeftControl,KeyCode.DownArrow },
                    new List<KeyCode>() { KeyCode.RightControl,KeyCode.DownArrow }
                };

                // ExpandRate and ShrinkRate carry identical chords, a lone Control key, so a query
                // for either returns true for the same event. This table does not tell the two
                // apart.
                ShortcutKeysMap[ShortcutKeysFunctionName.ExpandRate] = new List<List<KeyCode>>() {
                    new List<KeyCode>() { KeyCode.LeftControl },
                    new List<KeyCode>() { KeyCode.RightControl }
                };

                ShortcutKeysMap[ShortcutKeysFunctionName.ShrinkRate] = new List<List<KeyCode>>() {
                    new List<KeyCode>() { KeyCode.LeftControl },
                    new List<KeyCode>() { KeyCode.RightControl }
                };

                // Any of five single keys advances. The arrow keys overlap with MoveRight,
                // MoveDown, PageViewListNextPage and ImmediatelyClose, so the caller chooses the
                // meaning by the action it queries.
                ShortcutKeysMap[ShortcutKeysFunctionName.NextPage] = new List<List<KeyCode>>(){
                    new List<KeyCode>() { KeyCode.N },
                    new List<KeyCode>() { KeyCode.PageDown },
                    new List<KeyCode>() { KeyCode.RightArrow },
                    new List<KeyCode>() { KeyCode.DownArrow },
                    new List<KeyCode>() { KeyCode.Space }
                };

                ShortcutKeysMap[ShortcutKeysFunctionName.PrevPage] = new List<List<KeyCode>>() {
                    new List<KeyCode>() { KeyCode.P },
                    new List<KeyCode>() { KeyCode.PageUp },
                    new List<KeyCode>() { KeyCode.LeftArrow },
                    new List<KeyCode>() { KeyCode.UpArrow }
                };

                // Every top-row digit, every keypad digit and both Enter keys satisfy this one
                // action. A match does not say which key it was, so a caller that needs the digit
                // must read it from the event.
                ShortcutKeysMap[ShortcutKeysFunctionName.TurnToPage] = new List<List<KeyCode>>(){
                    new List<KeyCode>() { KeyCode.Alpha1 },
                    new List<KeyCode>() { KeyCode.Alpha2 },
                    new List<KeyCode>() { KeyCode.Alpha3 },
                    new List<KeyCode>() { KeyCode.Alpha4 },
                    new List<KeyCode>() { KeyCode.Alpha5 },
                    new List<KeyCode>() { KeyCode.Alpha6 },
                    new List<KeyCode>() { KeyCode.Alpha7 },
                    new List<KeyCode>() { KeyCode.Alpha8 },
                    new List<KeyCode>() { KeyCode.Alpha9 },
                    new List<KeyCode>() { KeyCode.Alpha0 },
                    new List<KeyCode>() { KeyCode.Keypad0 },
                    new List<KeyCode>() { KeyCode.Keypad1 },
                    new List<KeyCode>() { KeyCode.Keypad2 },
                    new List<KeyCode>() { KeyCode.Keypad3 },
                    new List<KeyCode>() { KeyCode.Keypad4 },
                    new List<KeyCode>() { KeyCode.Keypad5 },
                    new List<KeyCode>() { KeyCode.Keypad6 },
                    new List<KeyCode>() { KeyCode.Keypad7 },
                    new List<KeyCode>() { KeyCode.Keypad8 },
                    new List<KeyCode>() { KeyCode.Keypad9 },
                    new List<KeyCode>() { KeyCode.Return },
                    new List<KeyCode>() { KeyCode.KeypadEnter }
                };

                // Escape is also the chord of SelectTextToObj and Esc. Minus and keypad minus are
                // accepted only here.
                ShortcutKeysMap[ShortcutKeysFunctionName.EndShow] = new List<List<KeyCode>>() {
                    new List<KeyCode>() { KeyCode.Escape },
                    new List<KeyCode>() { KeyCode.Minus },
                    new List<KeyCode>() { KeyCode.KeypadMinus }
                };

                ShortcutKeysMap[ShortcutKeysFunctionName.SelectRightCharacter] = new List<List<KeyCode>>() {
                    new List<KeyCode>() { KeyCode.LeftShift,KeyCode.RightArrow},
                    new List<KeyCode>() { KeyCode.RightShift,KeyCode.RightArrow}
                };

                ShortcutKeysMap[ShortcutKeysFunctionName.SelectLeftCharcter] = new List<List<KeyCode>>() {
                    new List<KeyCode>() { KeyCode.LeftShift,KeyCode.LeftArrow},
                    new List<KeyCode>() { KeyCode.RightShift,KeyCode.LeftArrow}
                };

                ShortcutKeysMap[ShortcutKeysFunctionName.SelectUpLine] = new List<List<KeyCode>>() {
                    new List<KeyCode>() { KeyCode.LeftShift,KeyCode.UpArrow},
                    new List<KeyCode>() { KeyCode.RightShift,KeyCode.UpArrow}
                };

                ShortcutKeysMap[ShortcutKeysFunctionName.SelectDownLine] = new List<List<KeyCode>>() {
                    new List<KeyCode>() { KeyCode.LeftShift,KeyCode.DownArrow},
                    new List<KeyCode>() { KeyCode.RightShift,KeyCode.DownArrow}
                };

                // Tab alone and Shift+Tab both count here, and Tab alone is also SwitchFile.
                // Ctrl+Tab does not reach this action: it fails the one-key Tab chord on count and
                // the Shift+Tab chords on content, so it matches only ChangeRotateDirection.
                ShortcutKeysMap[ShortcutKeysFunctionName.SelectOther] = new List<List<KeyCode>>() {
                    new List<KeyCode>() { KeyCode.Tab},
                    new List<KeyCode>() { KeyCode.LeftShift,KeyCode.Tab},
                    new List<KeyCode>() { KeyCode.RightShift,KeyCode.Tab}
                };

                ShortcutKeysMap[ShortcutKeysFunctionName.SelectObjToText] = new List<List<KeyCode>>() {
                    new List<KeyCode>() { KeyCode.Return},
                    new List<KeyCode>() { KeyCode.KeypadEnter}
                };

                ShortcutKeysMap[ShortcutKeysFunctionName.SelectTextToObj] = new List<List<KeyCode>>() {
                    new List<KeyCode>() { KeyCode.Escape}
                };

                ShortcutKeysMap[ShortcutKeysFunctionName.SelectAll] = new List<List<KeyCode>>(){
                    new List<KeyCode>() { KeyCode.LeftControl,KeyCode.A},
                    new List<KeyCode>() { KeyCode.RightControl,KeyCode.A}
                };

                ShortcutKeysMap[ShortcutKeysFunctionName.MoveLeft] = new List<List<KeyCode>>() {
                    new List<KeyCode>() { KeyCode.LeftArrow}
                };

                ShortcutKeysMap[ShortcutKeysFunctionName.MoveRight] = new List<List<KeyCode>>() {
                    new List<KeyCode>() { KeyCode.RightArrow}
                };

                ShortcutKeysMap[ShortcutKeysFunctionName.MoveUp] = new List<List<KeyCode>>() {
                    new List<KeyCode>() { KeyCode.UpArrow}
                };

                ShortcutKeysMap[ShortcutKeysFunctionName.MoveDown] = new List<List<KeyCode>>() {
                    new List<KeyCode>() { KeyCode.DownArrow}
                };

                ShortcutKeysMap[ShortcutKeysFunctionName.MoveToLineEnd] = new List<List<KeyCode>>() {
                    new List<KeyCode>() { KeyCode.End}
                };

                ShortcutKeysMap[ShortcutKeysFunctionName.MoveToLineHead] = new List<List<KeyCode>>() {
                    new List<KeyCode>() { KeyCode.Home}
                };

                ShortcutKeysMap[ShortcutKeysFunctionName.BackSpace] = new List<List<KeyCode>>() {
                    new List<KeyCode>() { KeyCode.Backspace}
                };

                ShortcutKeysMap[ShortcutKeysFunctionName.Delete] = new List<List<KeyCode>>() {
                    new List<KeyCode>() { KeyCode.Delete}
                };

                ShortcutKeysMap[ShortcutKeysFunctionName.Bold] = new List<List<KeyCode>>()
                {
                    new List<KeyCode>() { KeyCode.LeftControl,KeyCode.B},
                    new List<KeyCode>() { KeyCode.RightControl,KeyCode.B}
                };

                ShortcutKeysMap[ShortcutKeysFunctionName.Italics] = new List<List<KeyCode>>(){
                    new List<KeyCode>() { KeyCode.LeftControl,KeyCode.I},
                    new List<KeyCode>() { KeyCode.RightControl,KeyCode.I}
                };

                ShortcutKeysMap[ShortcutKeysFunctionName.UnderLine] = new List<List<KeyCode>>() {
                    new List<KeyCode>() { KeyCode.LeftControl,KeyCode.U},
                    new List<KeyCode>() { KeyCode.RightControl,KeyCode.U}
                };

                ShortcutKeysMap[ShortcutKeysFunctionName.ChangeLetterCase] = new List<List<KeyCode>>(){
                    new List<KeyCode>() { KeyCode.LeftShift,KeyCode.F3},
                    new List<KeyCode>() { KeyCode.RightShift,KeyCode.F3}
                };

                // Ctrl with = or keypad = gives a two-key event. Holding Shift as well makes the
                // event three keys, so these chords fail on count and only SuperscriptFormat can
                // match.
                ShortcutKeysMap[ShortcutKeysFunctionName.SubscriptFormat] = new List<List<KeyCode>>() {
                    new List<KeyCode>() { KeyCode.LeftControl,KeyCode.Equals},
                    new List<KeyCode>() { KeyCode.RightControl,KeyCode.Equals},
                    new List<KeyCode>() { KeyCode.LeftControl,KeyCode.KeypadEquals},
                    new List<KeyCode>() { KeyCode.RightControl,KeyCode.KeypadEquals}
                };

                // Ctrl, Shift and = together give a three-key event that matches here. Keypad plus
                // is accepted in place of = in the last four chords.
                ShortcutKeysMap[ShortcutKeysFunctionName.SuperscriptFormat] = new List<List<KeyCode>>(){
                    new List<KeyCode>() { KeyCode.LeftControl,KeyCode.Equals,KeyCode.LeftShift},
                    new List<KeyCode>() { KeyCode.RightControl,KeyCode.Equals,KeyCode.LeftShift},
                    new List<KeyCode>() { KeyCode.RightControl,KeyCode.LeftShift,KeyCode.Equals},
                    new List<KeyCode>() { KeyCode.RightControl,KeyCode.RightShift,KeyCode.Equals},
                    new List<KeyCode>() { KeyCode.LeftControl,KeyCode.KeypadPlus,KeyCode.LeftShift},
                    new List<KeyCode>() { KeyCode.RightControl,KeyCode.KeypadPlus,KeyCode.LeftShift},
                    new List<KeyCode>() { KeyCode.RightControl,KeyCode.LeftShift,KeyCode.KeypadPlus},
                    new List<KeyCode>() { KeyCode.RightControl,KeyCode.RightShift,KeyCode.KeypadPlus}
                };

                ShortcutKeysMap[ShortcutKeysFunctionName.ClearFormat] = new List<List<KeyCode>>() {
                    new List<KeyCode>() { KeyCode.LeftControl,KeyCode.Space},
                    new List<KeyCode>() { KeyCode.RightControl,KeyCode.Space}
                };

                ShortcutKeysMap[ShortcutKeysFunctionName.Hyperlink] = new List<List<KeyCode>>() {
                    new List<KeyCode>() { KeyCode.LeftControl,KeyCode.K},
                    new List<KeyCode>() { KeyCode.RightControl,KeyCode.K}
                };

                ShortcutKeysMap[ShortcutKeysFunctionName.ParagraphLeft] = new List<List<KeyCode>>() {
                    new List<KeyCode>() { KeyCode.LeftControl,KeyCode.L},
                    new List<KeyCode>() { KeyCode.RightControl,KeyCode.L}
                };

                ShortcutKeysMap[ShortcutKeysFunctionName.ParagraphRight] = new List<List<KeyCode>>() {
                    new List<KeyCode>() { KeyCode.LeftControl,KeyCode.R},
                    new List<KeyCode>() { KeyCode.RightControl,KeyCode.R}
                };

                ShortcutKeysMap[ShortcutKeysFunctionName.ParagraphCenter] = new List<List<KeyCode>>() {
                    new List<KeyCode>() { KeyCode.LeftControl,KeyCode.E},
                    new List<KeyCode>() { KeyCode.RightControl,KeyCode.E}
                };

                ShortcutKeysMap[ShortcutKeysFunctionName.ParagraphAlignment] = new List<List<KeyCode>>() {
                    new List<KeyCode>() { KeyCode.LeftControl,KeyCode.J},
                    new List<KeyCode>() { KeyCode.RightControl,KeyCode.J}
                };

                ShortcutKeysMap[ShortcutKeysFunctionName.ExpandFontSize] = new List<List<KeyCode>>() {
                    new List<KeyCode>() { KeyCode.LeftControl,KeyCode.RightBracket},
                    new List<KeyCode>() { KeyCode.RightControl,KeyCode.RightBracket}
                };

                ShortcutKeysMap[ShortcutKeysFunctionName.ShrinkFontSize] = new List<List<KeyCode>>() {
                    new List<KeyCode>() { KeyCode.LeftControl,KeyCode.LeftBracket},
                    new List<KeyCode>() { KeyCode.RightControl,KeyCode.LeftBracket}
                };

                // Mouse0 is a KeyCode like any key, so a left click held with Control, or with
                // Control and Shift, counts as a chord. Mouse0Pressed below covers the plain
                // click.
                ShortcutKeysMap[ShortcutKeysFunctionName.CopyResourceInMouse] = new List<List<KeyCode>>() {
                    new List<KeyCode>() { KeyCode.LeftControl,KeyCode.LeftShift,KeyCode.Mouse0},
                    new List<KeyCode>() { KeyCode.RightControl,KeyCode.LeftShift,KeyCode.Mouse0},
                    new List<KeyCode>() { KeyCode.LeftControl,KeyCode.RightShift,KeyCode.Mouse0},
                    new List<KeyCode>() { KeyCode.RightControl,KeyCode.RightShift,KeyCode.Mouse0},
                    new List<KeyCode>() { KeyCode.LeftControl,KeyCode.Mouse0},
                    new List<KeyCode>() { KeyCode.RightControl,KeyCode.Mouse0}
                };

                // A bare arrow is also the chord of MoveLeft, PrevPage, PageViewListPrePage and
                // ImmediatelyClose.
                ShortcutKeysMap[ShortcutKeysFunctionName.MoveObjectLeft] = new List<List<KeyCode>>() {
                    new List<KeyCode>() { KeyCode.LeftArrow}
                };

                ShortcutKeysMap[ShortcutKeysFunctionName.MoveObjectRight] = new List<List<KeyCode>>() {
                    new List<KeyCode>() { KeyCode.RightArrow}
                };

                ShortcutKeysMap[ShortcutKeysFunctionName.MoveObjectUp] = new List<List<KeyCode>>() {
                    new List<KeyCode>() { KeyCode.UpArrow}
                };

                ShortcutKeysMap[ShortcutKeysFunctionName.MoveObjectDown] = new List<List<KeyCode>>() {
                    new List<KeyCode>() { KeyCode.DownArrow}
                };

                ShortcutKeysMap[ShortcutKeysFunctionName.MoveObjectLeftSlowly] = new List<List<KeyCode>>() {
                    new List<KeyCode>() { KeyCode.LeftControl,KeyCode.LeftArrow},
                    new List<KeyCode>() { KeyCode.RightControl,KeyCode.LeftArrow}
                };

                ShortcutKeysMap[ShortcutKeysFunctionName.MoveObjectRightSlowly] = new List<List<KeyCode>>() {
                    new List<KeyCode>() { KeyCode.LeftControl,KeyCode.RightArrow},
                    new List<KeyCode>() { KeyCode.RightControl,KeyCode.RightArrow}
                };

                // Ctrl+Up is also ChangePageOrderUp's chord. MoveOjbectDownSlowly likewise shares
                // Ctrl+Down with ChangePageOrderDown.
                ShortcutKeysMap[ShortcutKeysFunctionName.MoveObjectUpSlowly] = new List<List<KeyCode>>() {
                    new List<KeyCode>() { KeyCode.LeftControl,KeyCode.UpArrow},
                    new List<KeyCode>() { KeyCode.RightControl,KeyCode.UpArrow}
                };

                ShortcutKeysMap[ShortcutKeysFunctionName.MoveOjbectDownSlowly] = new List<List<KeyCode>>()
                {
                    new List<KeyCode>() { KeyCode.LeftControl,KeyCode.DownArrow},
                    new List<KeyCode>() { KeyCode.RightControl,KeyCode.DownArrow}
                };

                // Alt with Right or Up selects this direction, and Alt with Left or Down selects
                // the other. The Slowly variants add a Control key, making three-key chords that a
                // two-key event cannot match.
                ShortcutKeysMap[ShortcutKeysFunctionName.RotateObjectClockwise] = new List<List<KeyCode>>() {
                    new List<KeyCode>() { KeyCode.LeftAlt,KeyCode.RightArrow},
                    new List<KeyCode>() { KeyCode.RightAlt,KeyCode.RightArrow},
                    new List<KeyCode>() { KeyCode.LeftAlt,KeyCode.UpArrow},
                    new List<KeyCode>() { KeyCode.RightAlt,KeyCode.UpArrow}
                };

                ShortcutKeysMap[ShortcutKeysFunctionName.RotateObjectAnticlockwise] = new List<List<KeyCode>>() {
                    new List<KeyCode>() { KeyCode.LeftAlt,KeyCode.LeftArrow},
                    new List<KeyCode>() { KeyCode.RightAlt,KeyCode.LeftArrow},
                    new List<KeyCode>() { KeyCode.LeftAlt,KeyCode.DownArrow},
                    new List<KeyCode>() { KeyCode.RightAlt,KeyCode.DownArrow}
                };

                ShortcutKeysMap[ShortcutKeysFunctionName.RotateObjectClockwiseSlowly] = new List<List<KeyCode>>() {
                    new List<KeyCode>() { KeyCode.LeftAlt,KeyCode.LeftControl,KeyCode.RightArrow},
                    new List<KeyCode>() { KeyCode.RightAlt,KeyCode.LeftControl,KeyCode.RightArrow},
                    new List<KeyCode>() { KeyCode.LeftAlt,KeyCode.RightControl,KeyCode.RightArrow},
                    new List<KeyCode>() { KeyCode.RightAlt,KeyCode.RightControl,KeyCode.RightArrow},
                    new List<KeyCode>() { KeyCode.LeftAlt,KeyCode.LeftControl,KeyCode.UpArrow},
                    new List<KeyCode>() { KeyCode.RightAlt,KeyCode.LeftControl,KeyCode.UpArrow},
                    new List<KeyCode>() { KeyCode.LeftAlt,KeyCode.RightControl,KeyCode.UpArrow},
                    new List<KeyCode>() { KeyCode.RightAlt,KeyCode.RightControl,KeyCode.UpArrow},
                };

                ShortcutKeysMap[ShortcutKeysFunctionName.RotateObjectAnticlockwiseSlowly] = new List<List<KeyCode>>(){
                    new List<KeyCode>() { KeyCode.LeftAlt,KeyCode.LeftControl,KeyCode.LeftArrow},
                    new List<KeyCode>() { KeyCode.RightAlt,KeyCode.LeftControl,KeyCode.LeftArrow},
                    new List<KeyCode>() { KeyCode.LeftAlt,KeyCode.RightControl,KeyCode.LeftArrow},
                    new List<KeyCode>() { KeyCode.RightAlt,KeyCode.RightControl,KeyCode.LeftArrow},
                    new List<KeyCode>() { KeyCode.LeftAlt,KeyCode.LeftControl,KeyCode.DownArrow},
                    new List<KeyCode>() { KeyCode.RightAlt,KeyCode.LeftControl,KeyCode.DownArrow},
                    new List<KeyCode>() { KeyCode.LeftAlt,KeyCode.RightControl,KeyCode.DownArrow},
                    new List<KeyCode>() { KeyCode.RightAlt,KeyCode.RightControl,KeyCode.DownArrow},
                };

                // Control and Tab together. SelectOther's chords cannot match this two-key event,
                // as traced there.
                ShortcutKeysMap[ShortcutKeysFunctionName.ChangeRotateDirection] = new List<List<KeyCode>>(){
                    new List<KeyCode>() { KeyCode.LeftControl,KeyCode.Tab},
                    new List<KeyCode>() { KeyCode.RightControl,KeyCode.Tab}
                };

                // Shift+Right is also SelectRightCharacter's chord. The same pairing holds for the
                // other three Shift+arrow resize actions and the Select actions above.
                ShortcutKeysMap[ShortcutKeysFunctionName.ExpandWidthEqualRatio] = new List<List<KeyCode>>() {
                    new List<KeyCode>() { KeyCode.LeftShift,KeyCode.RightArrow},
                    new List<KeyCode>() { KeyCode.RightShift,KeyCode.RightArrow}
                };

                ShortcutKeysMap[ShortcutKeysFunctionName.ShrinkWidthEqualRatio] = new List<List<KeyCode>>() {
                    new List<KeyCode>() { KeyCode.LeftShift,KeyCode.LeftArrow},
                    new List<KeyCode>() { KeyCode.RightShift,KeyCode.LeftArrow}
                };

                ShortcutKeysMap[ShortcutKeysFunctionName.ExpandHeightEqualRatio] = new List<List<KeyCode>>() {
                    new List<KeyCode>() { KeyCode.LeftShift,KeyCode.UpArrow},
                    new List<KeyCode>() { KeyCode.RightShift,KeyCode.UpArrow}
                };

                ShortcutKeysMap[ShortcutKeysFunctionName.ShrinkHeightEqualRatio] = new List<List<KeyCode>>() {
                    new List<KeyCode>() { KeyCode.LeftShift,KeyCode.DownArrow},
                    new List<KeyCode>() { KeyCode.RightShift,KeyCode.DownArrow}
                };

                // Shift, Control and an arrow form a three-key event. It does not satisfy the
                // two-key Shift+arrow chords above.
                ShortcutKeysMap[ShortcutKeysFunctionName.ExpandWidthEqualRatioSlowly] = new List<List<KeyCode>>() {
                    new List<KeyCode>() { KeyCode.LeftShift,KeyCode.LeftControl,KeyCode.RightArrow},
                    new List<KeyCode>() { KeyCode.RightShift,KeyCode.LeftControl,KeyCode.RightArrow},
                    new List<KeyCode>() { KeyCode.LeftShift,KeyCode.RightControl,KeyCode.RightArrow},
                    new List<KeyCode>() { KeyCode.RightShift,KeyCode.RightControl,KeyCode.RightArrow}
                };

                ShortcutKeysMap[ShortcutKeysFunctionName.ShrinkWidthEqualRatioSlowly] = new List<List<KeyCode>>() {
                    new List<KeyCode>() { KeyCode.LeftShift,KeyCode.LeftControl,KeyCode.LeftArrow},
                    new List<KeyCode>() { KeyCode.RightShift,KeyCode.LeftControl,KeyCode.LeftArrow},
                    new List<KeyCode>() { KeyCode.LeftShift,KeyCode.RightControl,KeyCode.LeftArrow},
                    new List<KeyCode>() { KeyCode.RightShift,KeyCode.RightControl,KeyCode.LeftArrow}
                };

                ShortcutKeysMap[ShortcutKeysFunctionName.ExpandHeightEqualRatioSlowly] = new List<List<KeyCode>>() {
                    new List<KeyCode>() { KeyCode.LeftShift,KeyCode.LeftControl,KeyCode.UpArrow},
                    new List<KeyCode>() { KeyCode.RightShift,KeyCode.LeftControl,KeyCode.UpArrow},
                    new List<KeyCode>() { KeyCode.LeftShift,KeyCode.RightControl,KeyCode.UpArrow},
                    new List<KeyCode>() { KeyCode.RightShift,KeyCode.RightControl,KeyCode.UpArrow}
                };

                ShortcutKeysMap[ShortcutKeysFunctionName.ShrinkHeightEqualRatioSlowly] = new List<List<KeyCode>>() {
                    new List<KeyCode>() { KeyCode.LeftShift,KeyCode.LeftControl,KeyCode.DownArrow},
                    new List<KeyCode>() { KeyCode.RightShift,KeyCode.LeftControl,KeyCode.DownArrow},
                    new List<KeyCode>() { KeyCode.LeftShift,KeyCode.RightControl,KeyCode.DownArrow},
                    new List<KeyCode>() { KeyCode.RightShift,KeyCode.RightControl,KeyCode.DownArrow}
                };

                ShortcutKeysMap[ShortcutKeysFunctionName.Return] = new List<List<KeyCode>>() {
                    new List<KeyCode>() { KeyCode.KeypadEnter},
                    new List<KeyCode>() { KeyCode.Return}
                };

                ShortcutKeysMap[ShortcutKeysFunctionName.Ctrl] = new List<List<KeyCode>>() {
                    new List<KeyCode>() { KeyCode.LeftControl},
                    new List<KeyCode>() { KeyCode.RightControl}
                };

                ShortcutKeysMap[ShortcutKeysFunctionName.Alt] = new List<List<KeyCode>>() {
                    new List<KeyCode>() { KeyCode.LeftAlt},
                    new List<KeyCode>() { KeyCode.RightAlt}
                };

                ShortcutKeysMap[ShortcutKeysFunctionName.Shift] = new List<List<KeyCode>>() {
                    new List<KeyCode>() { KeyCode.LeftShift},
                    new List<KeyCode>() { KeyCode.RightShift}
                };

                ShortcutKeysMap[ShortcutKeysFunctionName.Esc] = new List<List<KeyCode>>() {
                    new List<KeyCode>() {  KeyCode.Escape}
                };

                ShortcutKeysMap[ShortcutKeysFunctionName.Mouse0Pressed] = new List<List<KeyCode>>() {
                    new List<KeyCode>() { KeyCode.Mouse0}
                };

                ShortcutKeysMap[ShortcutKeysFunctionName.PageViewListNextPage] = new List<List<KeyCode>>() {
                    new List<KeyCode>() { KeyCode.RightArrow},
                    new List<KeyCode>() { KeyCode.DownArrow},
                    new List<KeyCode>() { KeyCode.PageDown}
                };

                ShortcutKeysMap[ShortcutKeysFunctionName.PageViewListPrePage] = new List<List<KeyCode>>() {
                    new List<KeyCode>() { KeyCode.LeftArrow},
                    new List<KeyCode>() { KeyCode.UpArrow},
                    new List<KeyCode>() { KeyCode.PageUp}
                };

                // Any single arrow key with nothing else in the event matches here.
                ShortcutKeysMap[ShortcutKeysFunctionName.ImmediatelyClose] = new List<List<KeyCode>>() {
                    new List<KeyCode>() { KeyCode.UpArrow},
                    new List<KeyCode>() { KeyCode.DownArrow},
                    new List<KeyCode>() { KeyCode.LeftArrow},
                    new List<KeyCode>() { KeyCode.RightArrow}
                };

                // Only the left-side Control and Alt are listed for this chord.
                ShortcutKeysMap[ShortcutKeysFunctionName.ShowLogViewer] = new List<List<KeyCode>>() {
                    new List<KeyCode>() { KeyCode.LeftControl,KeyCode.LeftAlt,KeyCode.B},
                };

                // Only the left-side Control is listed for this chord.
                ShortcutKeysMap[ShortcutKeysFunctionName.TestKeys] = new List<List<KeyCode>>() {
                    new List<KeyCode>() { KeyCode.LeftControl,KeyCode.H},
                };

                ShortcutKeysMap[ShortcutKeysFunctionName.ShowNote] = new List<List<KeyCode>>() {
                    new List<KeyCode>() { KeyCode.RightAlt,KeyCode.M},
                    new List<KeyCode>() { KeyCode.LeftAlt,KeyCode.M},
                };

                ShortcutKeysMap[ShortcutKeysFunctionName.SwitchFile] = new List<List<KeyCode>>() {
                    new List<KeyCode>() { KeyCode.Tab}
                };

                ShortcutKeysMap[ShortcutKeysFunctionName.ItemNextPage] = new List<List<KeyCode>>() {
                    new List<KeyCode>() { KeyCode.PageDown},
                };
                ShortcutKeysMap[ShortcutKeysFunctionName.ItemPrePage] = new List<List<KeyCode>>() {
                    new List<KeyCode>() { KeyCode.PageUp},
                };

                // R is listed first, but order inside a chord does not matter to the down or held
                // tests. Any pairing of either Control with either Alt, plus R, matches.
                ShortcutKeysMap[ShortcutKeysFunctionName.ResetItem] = new List<List<KeyCode>>(){
                    new List<KeyCode>() { KeyCode.R,KeyCode.RightControl,KeyCode.LeftAlt},
                    new List<KeyCode>() { KeyCode.R,KeyCode.LeftControl,KeyCode.LeftAlt},
                    new List<KeyCode>() { KeyCode.R,KeyCode.RightControl,KeyCode.RightAlt},
                    new List<KeyCode>() { KeyCode.R,KeyCode.LeftControl,KeyCode.RightAlt}
                };

                // Ctrl+A is also SelectAll's chord.
                ShortcutKeysMap[ShortcutKeysFunctionName.BrushPointer] = new List<List<KeyCode>>() {
                    new List<KeyCode>() { KeyCode.A,KeyCode.LeftControl},
                    new List<KeyCode>() { KeyCode.A,KeyCode.RightControl},
                };                

                // Ctrl+B is also Bold's chord.
                ShortcutKeysMap[ShortcutKeysFunctionName.StartNormalBrushPaint] = new List<List<KeyCode>>() {
                    new List<KeyCode>() { KeyCode.B,KeyCode.LeftControl},
                    new List<KeyCode>() { KeyCode.B,KeyCode.RightControl},
                };

                // Ctrl+E is also ParagraphCenter's chord.
                ShortcutKeysMap[ShortcutKeysFunctionName.StartEarse] = new List<List<KeyCode>>() {
                    new List<KeyCode>() { KeyCode.E,KeyCode.LeftControl},
                    new List<KeyCode>() { KeyCode.E,KeyCode.RightControl},
                };
            }
            catch (Exception e)
            {
                // An exception while building is logged and skips the remaining assignments. The
                // entries written before it stay in the table.
                Debug.LogError(e);
            }
        }

        /// <summary>
        /// 判断传入的ResonseInfo中是否有满足传入的function的按键按下
        /// </summary>
        /// <param name="function">快捷键功能枚举</param>
        /// <param name="eventinfo">事件</param>
        /// <returns></returns>
        public bool GetShortcutKeysDown(ShortcutKeysFunctionName function, KeyboardManager.ResonseInfo eventinfo)
        {
            // Returns true only for a key-down event whose downKeys set equals one of the action's
            // chords: the sizes must be equal and every chord key must appear. Example: downKeys
            // {LeftControl, O} against OpenFile's first chord gives 2 == 2 with both keys
            // contained, so realKeyCount reaches 2 and the method returns true. Adding LeftShift
            // makes the count 3, and OpenFile fails.
            bool isKeyCorrect = false;
         
            // While any dialog holds the shield, every action reports false without consulting the
            // table.
            if (eventinfo.isKeyDown && isNeedShieldSCK == false)
            {
                // Actions with no entry, such as every action after Release, fall through and
                // return false.
                if (ShortcutKeysMap != null && ShortcutKeysMap.ContainsKey(function))
                {
                    List<List<KeyCode>> keysList;
                    if (ShortcutKeysMap.TryGetValue(function, out keysList))
                    {
                        for (int j = 0; j < keysList.Count; j++)
                        {
                            int realKeyCount = 0;

                            // Count equality comes first, so a chord cannot match an event that
                            // carries extra keys. This is what separates Ctrl+S from Ctrl+Shift+S.
                            if (eventinfo.downKeys.Count == keysList[j]?.Count)
                            {
                                for (int i = 0; i < keysList[j].Count; i++)
                                {
                                    // The test is membership rather than position, so neither
                                    // chord order nor event order matters.
                                    if (eventinfo.downKeys.Contains(keysList[j][i]))
                                    {
                                        realKeyCount += 1;
                                    }
                                }
                            }

                            // The nonzero test stops an empty chord from matching an event with no
                            // down keys, where 0 == 0 would otherwise pass.
                            if (realKeyCount == keysList[j].Count && realKeyCount != 0)
                            {
                                isKeyCorrect = true;


                                // Records the matched action. The field is left unchanged when
                                // nothing matches, so it keeps the last successful down or held
                                // match.
                                LastFunction = function;
                                // The first matching chord ends the search, since later
                                // alternatives cannot change the result.
                                break;
                            }
                        }
                    }

                }
            }

            return isKeyCorrect;
        }
        /// <summary>
        /// Uses the same exact-set chord test as GetShortcutKeysDown, but against the event's keys
        /// list instead of downKeys. It accepts events flagged as down or pressed and also records
        /// LastFunction on a match.
        /// </summary>
        public bool GetShortcutKeysPressed(ShortcutKeysFunctionName function, KeyboardManager.ResonseInfo eventinfo)
        {
            bool isKeyCorrect = false;
            if (isNeedShieldSCK == false)
            {
                if (eventinfo is ShortcutKeysResonseinfo)
                {
                    eventinfo = eventinfo as ShortcutKeysResonseinfo;
                }
                // An event flagged as key-up is rejected here, even if it also carries the down or
                // pressed flag.
                if ((eventinfo.isKeyDown || eventinfo.isKeyPress) && !eventinfo.isKeyUp)
                {
                    if (ShortcutKeysMap != null && ShortcutKeysMap.ContainsKey(function))
                    {
                        List<List<KeyCode>> keysList;
                        if (ShortcutKeysMap.TryGetValue(function, out keysList))
                        {
                            for (int j = 0; j < keysList.Count; j++)
                            {
                                int realKeyCount = 0;

                                // Same exact-count rule, applied to eventinfo.keys. Example: with
                                // keys {LeftShift, RightArrow}, both SelectRightCharacter and
                                // ExpandWidthEqualRatio return true, while MoveRight fails because
                                // 2 is not 1.
                                if (eventinfo.keys.Count == keysList[j]?.Count)
                                {
                                    for (int i = 0; i < keysList[j].Count; i++)
                                    {
                                        if (eventinfo.keys.Contains(keysList[j][i]))
                                        {
                                            realKeyCount += 1;
                                        }
                                    }
                                }

                                if (realKeyCount == keysList[j].Count && realKeyCount != 0)
                                {
                                    isKeyCorrect = true;
                                    LastFunction = function;
                                    break;
                                }
                            }
                        }

                    }
                }
            }

            return isKeyCorrect;
        }


        /// <summary>
        /// Looser than the down and held tests. It returns true as soon as any key from any of the
        /// action's chords appears in upKeys, with no count check. Releasing S therefore answers
        /// true for both SaveFile and SaveAs, and releasing LeftControl answers true for every
        /// action that has a left-Control chord. LastFunction is not updated here.
        /// </summary>
        public bool GetShortcutKeysUp(ShortcutKeysFunctionName function, KeyboardManager.ResonseInfo eventinfo)
        {
            bool isKeyCorrect = false;

            // A null event yields false here, and the event checks run before the shield check.
            if (eventinfo != null && eventinfo.isKeyUp)
            {
                if (isNeedShieldSCK == false)
                {
                    if (ShortcutKeysMap != null && ShortcutKeysMap.ContainsKey(function))
                    {
                        List<List<KeyCode>> keysList;
                        if (ShortcutKeysMap.TryGetValue(function, out keysList))
                        {
                            for (int j = 0; j < keysList.Count; j++)
                            {

                                for (int i = 0; i < keysList[j].Count; i++)
                                {
                                    if (eventinfo.upKeys.Contains(keysList[j][i]))
                                    {
                                        isKeyCorrect = true;
                                        // The break leaves only the inner loop. The outer loop
                                        // keeps scanning, but the result is already fixed at true.
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            
            return isKeyCorrect;
        }

        /// <summary>
        /// Detects the ordered arrow sequence set in Init across successive calls, one call per
        /// input event. Each call appends the event's keys to CurrentCombinationKeys and checks
        /// that buffer against ShortcutCombinationKeys. A gap longer than 0.5 seconds between calls
        /// discards the partial buffer. The call that completes all eight keys returns true and
        /// empties the buffer.
        /// </summary>
        public bool GetShortcutCombinationKeysPressed(KeyboardManager.ResonseInfo eventinfo)
        {
            bool isKeyCorrect = false;

            if (isNeedShieldSCK == false)
            {
                // With an empty buffer the stamp is moved to now, so the first key of a new
                // attempt sees an interval of 0 and is never dropped as late.
                if (CurrentCombinationKeys.Count == 0)
                {
                    _lastPressTime = Time.realtimeSinceStartup;
                }
                // The interval since the previous call; adding it to _lastPressTime moves that
                // stamp to now. Example: a stamp of 10.0 s and a call at 10.3 s give 0.3, which is
                // kept. A next call at 10.8 s gives 0.5, also kept because the test is strictly
                // greater than 0.5.
                _pressIntervalTime = (Time.realtimeSinceStartup - _lastPressTime);
                _lastPressTime += _pressIntervalTime;
                // On a timeout the keys gathered so far are dropped, and the current event's keys
                // start a fresh attempt.
                if (_pressIntervalTime > 0.5f)
                {
                    CurrentCombinationKeys.Clear();
                }
                try
                {
                    // Every key in the event is appended in the event's order, so one event
                    // carrying two keys advances the buffer by two positions.
                    CurrentCombinationKeys.AddRange(eventinfo.keys);
                    int needCount = ShortcutCombinationKeys.Count;
                    int realCount = CurrentCombinationKeys.Count;

                    // At full length the buffer is compared position by position against the
                    // target, and success needs all eight positions to agree.
                    if (realCount == needCount)
                    {
                        var suc = 0;
                        for (int i = 0; i < realCount; i++)
                        {
                            if (CurrentCombinationKeys[i] == ShortcutCombinationKeys[i])
                            {
                                suc++;
                            }
                        }
                        if (suc == needCount)
                        {

                            isKeyCorrect = true;
                            // Cleared after success, so the next call starts a new attempt from an
                            // empty buffer.
                            CurrentCombinationKeys.Clear();
                        }

                    }
                    else if (realCount < needCount)
                    {
                        // A buffer shorter than the target must be an exact prefix of it. On a
                        // mismatch everything is dropped, including the key that broke the prefix.
                        // For example, Up, Up, Up leaves an empty buffer rather than keeping the
                        // last two Ups.
                        int suc = 0;
                        for (int i = 0; i < realCount; i++)
                        {
                            if (CurrentCombinationKeys[i] == ShortcutCombinationKeys[i])
                            {
                                suc++;
                            }
                        }
                        if (suc != realCount)
                        {
                            CurrentCombinationKeys.Clear();
                        }
                    }
                }
                catch (Exception e)
                {
                    // An exception during the check is logged, and the call returns false.
                    LogHelper.LogError(e, "");
                }
            }


            return isKeyCorrect;
        }

     
        /// <summary>
        /// The target sequence, filled by Init and empty until then.
        /// </summary>
        List<KeyCode> ShortcutCombinationKeys = new List<KeyCode>();
        /// <summary>
        /// Keys gathered across recent calls. It is emptied on a timeout, a prefix mismatch or a
        /// completed sequence.
        /// </summary>
        List<KeyCode> CurrentCombinationKeys = new List<KeyCode>();

        #region 禁止处理快捷键

        /// <summary>
        /// Dialogs currently suppressing shortcuts. StartShieldShortcutKeys removes an existing
        /// entry before adding, so each dialog appears at most once.
        /// </summary>
        private List<DlgBase> NeedShieldSCKDlgs = new List<DlgBase>();
        /// <summary>
        /// True while at least one dialog is registered. Each query method checks this flag and
        /// returns false while it is set.
        /// </summary>
        private bool isNeedShieldSCK = false;
        /// <summary>
        /// The last action matched by GetShortcutKeysDown or GetShortcutKeysPressed. Before any
        /// match it holds the enum's default value, OpenFile.
        /// </summary>
        public ShortcutKeysFunctionName LastFunction;
        /// <summary>
        /// Timestamp in Time.realtimeSinceStartup seconds of the latest combination call. Those are
        /// real seconds, unaffected by Time.timeScale.
        /// </summary>
        float _lastPressTime = 0;
        /// <summary>
        /// Seconds between the two latest combination calls, computed on each call of
        /// GetShortcutCombinationKeysPressed.
        /// </summary>
        float _pressIntervalTime = 0;
        /// <summary>
        /// Registering a dialog that is already present moves it to the end of the list instead of
        /// adding a second copy. One EndShieldShortcutKeys call for that dialog is then enough to
        /// remove it.
        /// </summary>
        public void StartShieldShortcutKeys(DlgBase dlg)
        {
            if (NeedShieldSCKDlgs != null)
            {
                if (NeedShieldSCKDlgs.Contains(dlg))
                {
                    NeedShieldSCKDlgs.Remove(dlg);
                }
                NeedShieldSCKDlgs.Add(dlg);
                // The list is non-empty right after Add, so this turns shielding on whenever it
                // was off.
                if (NeedShieldSCKDlgs.Count > 0 && isNeedShieldSCK == false)
                {
                    isNeedShieldSCK = true;
                }
            }
        }

        /// <summary>
        /// Shielding stays on until every registered dialog has ended. Ending a dialog that was
        /// never registered changes nothing. Example: dialogs A and B start and A ends, leaving a
        /// count of 1, so queries still return false. When B ends, the count is 0 and shielding
        /// turns off.
        /// </summary>
        public void EndShieldShortcutKeys(DlgBase dlg)
        {
            if (NeedShieldSCKDlgs != null)
            {
                if (NeedShieldSCKDlgs.Contains(dlg))
                {
                    NeedShieldSCKDlgs.Remove(dlg);
                }
                if (NeedShieldSCKDlgs.Count == 0 && isNeedShieldSCK == true)
                {
                    isNeedShieldSCK = false;
                }
            }
        }
        #endregion
    }
}
