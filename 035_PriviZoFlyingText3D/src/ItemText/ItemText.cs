/*
 * Wraps one stored text item (ItemDataText) as a scene object backed by a generated 3D text model.
 * Most properties read and write the stored data. Some also mirror the value onto the
 * TextObjectInfo found under the model's transform, so the live model sees it without a rebuild.
 * Create builds the model once through FlyingText.GetObject and reads the laid-out paragraphs,
 * size and depth back into the data; UpdateText and the ReplaceText overloads rebuild it after
 * edits, and SyncData copies the transform back. The hyperlink members act on the focused
 * FlyingText3DInput selection when there is one, and otherwise on the link stored for the whole
 * item.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using System.Text;
using PriviZo.DataProvider;
using PriviZo.DataProvider.BaseData;
using PriviZo.DataProvider.DataConvert;
using PriviZo.Hyperlink;

namespace PriviZo.FlyingText3D.ItemText
{
    public sealed class ItemText : BaseInstance, IHyperlinkInstance
    {
        [Regardless]
        public object effectBackItem = null;
        /// <summary>
        /// Set by Create. While it is null, setters change only the stored data, and UpdateText
        /// refuses to run.
        /// </summary>
        private Transform transModel = null;
        public ItemDataText itemDataText;
        [Regardless]
        public UnityAction<ItemText, GameObject, int> GetObjectCallBack;

        [Regardless]
        private bool _IsNeedGizmos = true;

        /// <summary>
        /// Frame number of the last mouse hit test. Together with _tempFindWordInfo, it lets
        /// GetMousePositionCharHyperlink reuse one GetMouseWord result for every call in the same
        /// frame.
        /// </summary>
        [Regardless]
        private int _frame = 0;

        [Regardless]
        private TextObjectInfo.FindWordInfo _tempFindWordInfo = new TextObjectInfo.FindWordInfo();

        /// <summary>
        /// These events are static, so a handler added here runs for every ItemText; Create raises
        /// its pair only when it actually builds a model.
        /// </summary>
        [Regardless]
        public static Action<ItemText> onStartCreate;
        [Regardless]
        public static Action<ItemText> onEndCreate;
        /// <summary>
        /// UpdateText raises this pair around a rebuild, but not when it returns early because no
        /// model exists.
        /// </summary>
        [Regardless]
        public static Action<ItemText> onStartUpdate;
        [Regardless]
        public static Action<ItemText> onEndUpdate;

        public ItemText()
        {
            // A fresh item gets its own RichInfo filled with default values, and Data points at
            // the same object, so the base class and this class share one data instance.
            ItemDataText tempItemDataText = new ItemDataText();
            tempItemDataText.RichInfo = new RichInfo();
            tempItemDataText.RichInfo.SetDefautValue();
            itemDataText = tempItemDataText;
            Data = tempItemDataText;
        }

        public ItemText(ItemDataText data)
        {
            // The given data is used as it is, not copied, so edits made through this item change
            // the caller's object as well.
            itemDataText = data;
            Data = itemDataText;
        }

        public Vector3 LocalPosition
        {
            get { return itemDataText.LocalPosition; }
            set
            {
                itemDataText.LocalPosition = value;
                // Once a model exists, it is moved to the new position as well.
                if (TransModel != null)
                {
                    TransModel.localPosition = value;
                }
            }
        }

        public Vector3 Position
        {
            get
            {
                // Before a model exists, this falls back to the stored local position.
                if (TransModel != null)
                {
                    return TransModel.position;
                }
                else
                {
                    return LocalPosition;
                }
            }
            set
            {
                // Moves the model in world space, then stores the resulting local position so the
                // data keeps the parent-relative value; without a model the call changes nothing.
                if (TransModel != null)
                {
                    TransModel.position = value;
                    LocalPosition = TransModel.localPosition;
                }
            }
        }

        public Vector3 LocalRotation
        {
            get
            {
                return itemDataText.LocalRotation;
            }
            set
            {
                itemDataText.LocalRotation = value;
                if (TransModel != null)
                {
                    TransModel.localEulerAngles = value;
                }
            }
        }

        public Vector3 LocalScale
        {
            get
            {
                return itemDataText.LocalScale;
            }
            set
            {
                itemDataText.LocalScale = value;
                if (TransModel != null)
                {
                    TransModel.localScale = value;
                }
            }
        }

        public Transform TransModel
        {
            get
            {
                return transModel;
            }
            set
            {
                transModel = value;
            }
        }

        public Justify FontAlign
        {
            get
            {
                return itemDataText.ParagraphExtend.justify;
            }
            set
            {
                itemDataText.ParagraphExtend.justify = value;
                // The alignment is also written into every existing paragraph, since each
                // paragraph holds its own copy and would otherwise keep the old value.
                for (int i = 0; i < ParagraphInfo.Count; i++)
                {
                    ParagraphInfo[i].paragraphExtend.justify = value;
                }
            }
        }

        public VerticalAlign VerticalAlign
        {
            get
            {
                return itemDataText.VerticalAlign;
            }
            set
            {
                itemDataText.VerticalAlign = value;
            }
        }

        public TextNumberType NumberType
        {
            get { return itemDataText.ParagraphExtend.numberType; }
            set { itemDataText.ParagraphExtend.numberType = value; }
        }

        public float MaxWidth
        {
            get
            {
                return itemDataText.MaxWidth;
            }
            set
            {
                itemDataText.MaxWidth = value;

                // When the model has a TextObjectInfo, the value is mirrored onto it as well;
                // BackColor, HasBackColor, effectBackTypeEnum, particleValue and
                // IsInfinityLineWidth follow the same pattern.
                TextObjectInfo textObj = GetTextObject();
                if (textObj != null)
                {
                    textObj.maxWidth = value;
                }
            }
        }

        public string Text
        {
            get
            {
                return itemDataText.Text;
            }
            set
            {
                itemDataText.Text = value;
            }
        }

        public RichInfo RichInfo
        {
            get
            {
                return itemDataText.RichInfo;
            }
            set
            {
                itemDataText.RichInfo = value;
            }
        }

        public string FontFamilyName
        {
            get
            {
                return itemDataText.RichInfo.fontFamilyName;
            }
            set
            {
                itemDataText.RichInfo.fontFamilyName = value;
            }
        }

        public float FontSize
        {
            get
            {
                return itemDataText.RichInfo.size;
            }
            set
            {
                itemDataText.RichInfo.size = value;
            }
        }

        static public FontSizeEnum GetFontSizeByMsFont(int msSize)
        {
            float fontSizeMM = FontSizeTrans.ToSize(msSize);
            return FontSizeTrans.GetFontSize(fontSizeMM / 0.0035146f);
        }

        [Obsolete("Please don't use this.")]
        public static string ReplaceSBCCase(string text)
        {
            return text.Replace("\u3000", "\u3000");
        }

        public Color32 TextColor
        {
            get
            {
                return itemDataText.RichInfo.textFilling.color;
            }
            set
            {
                itemDataText.RichInfo.textFilling.color = value;
            }
        }

        public Color32 BackColor
        {
            get
            {
                return itemDataText.BackColor;
            }
            set
            {
                itemDataText.BackColor = value;

                TextObjectInfo textObj = GetTextObject();
                if (textObj != null)
                {
                    textObj.backColor = value;
                }
            }
        }

        [Obsolete("Please use BackColor.a replace.")]
        public bool HasBackColor
        {
            get
            {
                return itemDataText.HasBackColor;
            }
            set
            {
                itemDataText.HasBackColor = value;
                
                TextObjectInfo textObj = GetTextObject();
                if (textObj != null)
                {
                    textObj.hasBackColor = value;
                }
            }
        }

        public int effectBackTypeEnum
        {
            get { return itemDataText.effectBackTypeEnum; }
            set { itemDataText.effectBackTypeEnum = value;
                TextObjectInfo textObj = GetTextObject();
                if (textObj != null)
                {
                    textObj.effectBackTypeEnum = value;
                }
            }
        }


        public float particleValue
        {
            get { return itemDataText.particleValue; }
            set { itemDataText.particleValue = value;
                TextObjectInfo textObj = GetTextObject();
                if (textObj != null)
                {
                    textObj.particleValue = value;
                }
            }
        }

        public float CharacterSpacing
        {
            get
            {
                return itemDataText.RichInfo.characterSpacing;
            }
            set
            {
                itemDataText.richInfo.characterSpacing = value;
            }
        }

        public float LineSpacing
        {
            get
            {
                return itemDataText.ParagraphExtend.lineSpacing;
            }
            set
            {
                itemDataText.ParagraphExtend.lineSpacing = value;
            }
        }

        public ParagraphExtend ParagraphExtend
        {
            get { return itemDataText.ParagraphExtend; }
            set { itemDataText.ParagraphExtend = value; }
        }

        public float BeforeParagraphLineSpacing
        {
            get { return itemDataText.ParagraphExtend.beforeParagraphLineSpacing; }
            set { itemDataText.ParagraphExtend.beforeParagraphLineSpacing = value; }
        }

        public float AfterParagraphLineSpacing
        {
            get { return itemDataText.ParagraphExtend.afterParagraphLineSpacing; }
            set { itemDataText.ParagraphExtend.afterParagraphLineSpacing = value; }
        }

        public float Depth
        {
            get { return itemDataText.RichInfo.depth; }
            set { itemDataText.richInfo.depth = value; }
        }

        public WordArtType WordArtType
        {
            get { return itemDataText.RichInfo.wordArtType; }
            set { itemDataText.richInfo.wordArtType = value; }
        }

        /// <summary>
        /// Reads true only for Vertical, so rotated or accumulated directions read false; setting
        /// false always switches to Horizontal.
        /// </summary>
        [Obsolete("请使用TextDirection来替代")]
        [Regardless]
        public bool VerticalLayout
        {
            get
            {
                return this.TextDirection == TextDirection.Vertical;
            }
            set
            {
                if (value)
                {
                    this.TextDirection = TextDirection.Vertical;
                }
                else
                {
                    this.TextDirection = TextDirection.Horizontal;
                }
            }
        }

        public TextDirection TextDirection
        {
            get
            {
                return itemDataText.TextDirection;
            }
            set
            {
                itemDataText.TextDirection = value;
            }
        }

        /// <summary>
        /// Holds the same stored value as LocalPosition, but this setter leaves the model's
        /// transform untouched.
        /// </summary>
        public Vector3 TextLocalPosition
        {
            get
            {
                return itemDataText.LocalPosition;
            }
            set
            {
                itemDataText.LocalPosition = value;
            }
        }

        public Padding Padding
        {
            get
            {
                return itemDataText.Padding;
            }
            set
            {
                itemDataText.Padding = value;
            }
        }

        public Padding DefaultPadding
        {
            get
            {
                return itemDataText.DefaultPadding;
            }
            set
            {
                itemDataText.DefaultPadding = value;
            }
        }

        public bool HasHorizontalPadding
        {
            get { return itemDataText.Padding.hasHorizontalPadding; }
            set { itemDataText.padding.hasHorizontalPadding = value; }
        }

        public bool HasVerticalPadding
        {
            get { return itemDataText.Padding.hasVerticalPadding; }
            set { itemDataText.padding.hasVerticalPadding = value; }
        }

        public float HorizontalPaddingWidth
        {
            get { return itemDataText.Padding.Horizontal; }
            // Splits the given total evenly, so setting 10 makes left and right 5 each.
            set { itemDataText.padding.left = itemDataText.padding.right = value / 2; }
        }

        public float VerticalPaddingWidth
        {
            get { return itemDataText.Padding.Vertical; }
            // Splits the given total evenly between top and bottom.
            set { itemDataText.padding.top = itemDataText.padding.bottom = value / 2; }
        }

        public List<Paragraph> ParagraphInfo
        {
            get
            {
                return itemDataText.ParagraphInfo;
            }
            set
            {
                itemDataText.ParagraphInfo = value;
            }
        }

        public TextAdaption TextAdaption
        {
            get
            {
                return itemDataText.TextAdaption;
            }
            set
            {
                itemDataText.TextAdaption = value;
            }
        }

        public Vector2 MinSize
        {
            get
            {
                return itemDataText.MinSize;
            }
            set
            {
                itemDataText.MinSize = value;
            }
        }

        public int ColumnCount
        {
            get
            {
                return itemDataText.ColumnCount;
            }
            set
            {
                itemDataText.ColumnCount = value;
            }
        }

        public float ColumnInterval
        {
            get
            {
                return itemDataText.ColumnInterval;
            }
            set
            {
                itemDataText.ColumnInterval = value;
            }
        }

        public bool IsInfinityLineWidth
        {
            get
            {
                return itemDataText.IsInfinityLineWidth;
            }
            set
            {
                itemDataText.IsInfinityLineWidth = value;

                TextObjectInfo textObj = GetTextObject();
                if (textObj != null)
                {
                    textObj.isInfinityLineWidth = value;
                }
            }
        }

        public bool SplitWord
        {
            get { return itemDataText.SplitWord; }
            set { itemDataText.SplitWord = value; }
        }

        public float Width
        {
            get
            {
                return itemDataText.Width;
            }
            set
            {
                // Values below MinSize.x are raised to it: with MinSize.x at 20, setting 15 stores
                // 20. The clamped value is also written to the live text object.
                if (value < MinSize.x)
                {
                    value = MinSize.x;
                }
                itemDataText.Width = value;

                TextObjectInfo textObj = GetTextObject();
                if (textObj != null)
                {
                    textObj.width = value;
                }
            }
        }

        public float Height
        {
            get
            {
                return itemDataText.Height;
            }
            set
            {
                // Clamped the same way against MinSize.y, but only the stored data changes.
                if (value < MinSize.y)
                {
                    value = MinSize.y;
                }
                itemDataText.Height = value;
            }
        }

        public float TabWidth
        {
            get { return itemDataText.TabWidth; }
            set { itemDataText.TabWidth = value;}
        }

        public float BendAngle
        {
            get { return itemDataText.BendAngle; }
            set { itemDataText.BendAngle = value; }
        }

        public bool FillFull
        {
            get { return itemDataText.FillFull; }
            set { itemDataText.FillFull = value; }
        }

        public TextObjectInfo GetTextObject()
        {
            if (transModel != null)
            {
                // GetComponentInChildren checks the model's own GameObject first and then its
                // active descendants, so the text object may be the root itself.
                return transModel.GetComponentInChildren<TextObjectInfo>();
            }
            return null;
        }

        #region IHyperlinkInstance

        public int ColID { get; set; }

        public bool IsNeedGizmos
        {
            get { return _IsNeedGizmos; }
            set { _IsNeedGizmos = value; }
        }

        public int RowId { get; set; }

        public ItemDataText GetItemDataText()
        {
            return itemDataText;
        }

        #endregion

        [Obsolete("Please use TextInfo.ParseTextInfo(ItemText itemText) replace.")]
        public TextInfo GetTextInfo()
        {
            return TextInfo.ParseTextInfo(this);
        }

        /// <summary>
        /// Only copies into the data; call UpdateText afterwards to rebuild the model.
        /// </summary>
        public void SetTextInfo(TextInfo textInfo)
        {
            itemDataText.CopyFrom(textInfo);
        }


        public void ReplaceText(string replaceText)
        {
            // Rewrites the paragraphs and text first, then rebuilds the model from them.
            ReplaceText(replaceText, itemDataText);
            UpdateText(false);
        }

        public void ReplaceText(List<CharInfo> charInfoList)
        {
            ReplaceText(charInfoList, itemDataText);
            UpdateText(false);
        }

        [Obsolete("Not suppot param adjustToBorder, please self processing.")]
        public void UpdateText(bool noAttributeChange, bool adjustToBorder)
        {
            // The size is measured before the rebuild so that AdjustBorder can start from the old
            // size.
            TextObjectInfo to = transModel.GetComponentInChildren<TextObjectInfo>();
            Vector3 textSize = FlyingText3DInput.GetTextSize(to, transModel);

            UpdateText(noAttributeChange);

            if (adjustToBorder && TextAdaption != TextAdaption.NoAdaption)
            {
                FlyingText3DInput.AdjustBorder(to, transModel, ref textSize);
            }
        }

        public void UpdateText(bool noAttributeChange = false)
        {
            // With no model there is nothing to rebuild, so the call only logs a warning; Create
            // has to run first.
            if (transModel == null)
            {
                Log.LogWarning("Text is not initialized.");
                return;
            }
            if (onStartUpdate != null)
            {
                onStartUpdate(this);
            }
            TextObjectInfo to = transModel.GetComponentInChildren<TextObjectInfo>();
            // The layout input is taken from the current properties, so every change made through
            // this item's setters applies here.
            TextInfo textInfo = TextInfo.ParseTextInfo(this);
            // The existing text object is passed in so it is rebuilt, rather than a new root being
            // made; noAttributeChange is handed through unchanged.
            GameObject gameObject = FlyingText.GetObject(transModel.GetComponentInChildren<TextObjectInfo>().gameObject,
                null, textInfo, noAttributeChange);

            if (GetObjectCallBack != null)
            {
                GetObjectCallBack(this, gameObject, 0);
            }


            if (gameObject != null)
            {
                // A returned object is parented under the model with its local transform kept.
                // This is skipped when the object is the model itself or one of the model's
                // ancestors.
                if (transModel != null && gameObject.transform != transModel && !transModel.IsChildOf(gameObject.transform))
                {
                    gameObject.transform.SetParent(transModel, false);
                }
                // From here on, the rebuilt object's TextObjectInfo supplies the size; if
                // GetObject returned null, the one found before the rebuild is used instead.
                to = gameObject.GetComponent<TextObjectInfo>();
                CopyTextOjbectCollider(gameObject);
            }

            // Goes through the Width and Height setters, so the read-back size is clamped to
            // MinSize and the width is pushed back to the text object.
            Width = to.width;
            Height = to.height;

            Depth = GetTextMaxDepth();
            // Text is regenerated from the paragraphs so it matches what was laid out.
            Text = ParagraphHelper.GetText(ParagraphInfo);

            FlyingText.UnloadUnusedAssets();
            if (onEndUpdate != null)
            {
                onEndUpdate(this);
            }
        }

        private void CopyTextOjbectCollider(GameObject textObject)
        {
            // There is nothing to move when the text object is the model's own GameObject.
            if (textObject == transModel.gameObject)
            {
                return;
            }
            BoxCollider[] currentTextObjectColliders = textObject.GetComponents<BoxCollider>();
            BoxCollider[] currentTransModelColliders = transModel.gameObject.GetComponents<BoxCollider>();
            // Moves each BoxCollider of the text object onto the model's GameObject, reusing the
            // model's colliders by index and adding new ones when it has fewer. For example, 3
            // text colliders and 1 on the model reuse that one and add 2. Extra colliders already
            // on the model stay as they are. Unity removes the destroyed source colliders at the
            // end of the frame.
            for (int i = 0; i < currentTextObjectColliders.Length; i++)
            {
                BoxCollider boxCollider;
                if (i < currentTransModelColliders.Length)
                {
                    boxCollider = currentTransModelColliders[i];
                }
                else
                {
                    boxCollider = transModel.gameObject.AddComponent<BoxCollider>();
                }
                boxCollider.center = currentTextObjectColliders[i].center;
                boxCollider.size = currentTextObjectColliders[i].size;
                UnityEngine.Object.Destroy(currentTextObjectColliders[i]);
            }
        }

        public static void ReplaceText(string replaceText, ItemDataText itemDataText)
        {
            // DeEncodeUserTag runs before parsing, while the rich-text check below looks at the
            // raw string.
            List<CharInfo> charInfoList = AnalysisUtility.ParseText(CmdRichText.DeEncodeUserTag(replaceText));
            // Without either marker character, the text carries no styling of its own, so each
            // character gets a separate clone of the item's RichInfo rather than sharing one
            // instance.
            if (!replaceText.Contains('\u0002'.ToString()) && !replaceText.Contains('\u0003'.ToString()))
            {
                // 无富文本
                for (int i = 0; i < charInfoList.Count; i++)
                {
                    charInfoList[i].richInfo = itemDataText.RichInfo.Clone() as RichInfo;
                }
            }
            ReplaceText(charInfoList, itemDataText);
        }

        public static void ReplaceText(List<CharInfo> charInfoList, ItemDataText itemDataText)
        {
            if (charInfoList == null)
            {
                // A null list is treated as empty text.
                charInfoList = new List<CharInfo>();
            }

            //按照换行符切割成2维的列表，每一个列表就是每一个段落
            List<List<CharInfo>> paragraphCharInfo = ParagraphHelper.SplitParagraph(charInfoList);
            List<Paragraph> newParagraphInfo = new List<Paragraph>(paragraphCharInfo.Count);
            for (int i = 0; i < paragraphCharInfo.Count; i++)
            {
                // Each new paragraph takes the item's justify and line spacing and has numbering
                // turned off, so settings held only by the old paragraphs are dropped.
                Paragraph p = new Paragraph();
                p.index = i;
                p.justify = itemDataText.ParagraphExtend.justify;
                p.lineSpacing = itemDataText.ParagraphExtend.lineSpacing;
                p.textNumberInfo.NumberType = TextNumberType.None;
                p.InsertCharInfo(paragraphCharInfo[i], 0);
                newParagraphInfo.Add(p);
            }

            
            StringBuilder sb = new StringBuilder();
            // Text is built from the flat character list, not from the new paragraphs.
            for (int i = 0; i < charInfoList.Count; i++)
            {
                sb.Append(charInfoList[i].charStr);
            }
            itemDataText.Text = sb.ToString();
            itemDataText.ParagraphInfo = newParagraphInfo;
        }

        /// <summary>
        /// 使用段落列表替换文本
        /// </summary>
        /// <param name="paragraphInfoList"></param>
        /// <param name="itemDataText"></param>
        public static void ReplaceText(List<Paragraph> paragraphInfoList, ItemDataText itemDataText)
        {
            if (paragraphInfoList == null)
            {
                paragraphInfoList = new List<Paragraph>();
            }
            // The list itself is stored rather than copied, so the caller and the item share it
            // afterwards.
            itemDataText.ParagraphInfo = paragraphInfoList;
            itemDataText.Text = ParagraphHelper.GetText(paragraphInfoList);
        }

        float GetTextMaxDepth()
        {
            // Starts from the global default depth and keeps the deepest character. A word-art
            // character counts 2.6 more than its own depth, and that raised value becomes the bar
            // for later characters. For example, with a default of 1, a plain character at 3 gives
            // 3, a word-art character at 4 gives 6.6, and a later plain character at 5 no longer
            // wins.
            float depth = Text3DSetting.Depth;
            Paragraph paragraph = null;
            CharInfo charInfo = null;
            for (int i = 0; i < ParagraphInfo.Count; i++)
            {
                paragraph = ParagraphInfo[i];
                for (int j = 0; j < paragraph.charInfos.Count; j++)
                {
                    charInfo = paragraph.charInfos[j];
                    if (charInfo.richInfo.depth > depth)
                    {
                        depth = charInfo.richInfo.depth;
                        if (charInfo.richInfo.wordArtType != WordArtType.None)
                        {
                            depth = depth + 2.6f;
                        }
                    }
                }
            }
            // charInfo stays null only when no paragraph holds any character; in that case the
            // currently stored Depth is kept.
            if (paragraph == null || charInfo == null)
            {
                depth = Depth;
            }

            return depth;
        }

        [Obsolete("Please use SyncData replace.")]
        public void Pack()
        {
            SyncData();
        }

        public override void SyncData()
        {
            base.SyncData();

            if (transModel != null)
            {
                // Pulls the model's current transform into the data, so changes made directly on
                // the transform are saved.
                LocalPosition = transModel.localPosition;
                LocalRotation = transModel.localRotation.eulerAngles;
                LocalScale = transModel.localScale;
                if (transModel is RectTransform)
                {
                    // For a RectTransform, the rect size becomes the stored size, subject to the
                    // MinSize clamp in the setters.
                    Width = (transModel as RectTransform).rect.width;
                    Height = (transModel as RectTransform).rect.height;
                }
            }

            // Every sync stamps the data with version 1.
            itemDataText.Version = 1;
        }

        public override void Create(GameObject parent, Action callback)
        {
            if (itemDataText != null)
            {
                // Compatible runs on the data before anything is read from it.
                itemDataText.Compatible();
            }
            // The model is built only when no Root exists, so a second call does nothing and does
            // not invoke the callback.
            if (Root == null)
            {
                if (onStartCreate != null)
                {
                    onStartCreate(this);
                }
                TextInfo textInfo = TextInfo.ParseTextInfo(this);
                // Create passes the stored rotation into the layout input explicitly, which
                // UpdateText does not do.
                textInfo.localRotation = LocalRotation;
                Root = FlyingText.GetObject(null, null, textInfo, false);
                // The id is appended to the name GetObject gave, or to "Text3D" when it gave none,
                // so id 12 gives "Text3D12".
                if (string.IsNullOrEmpty(Root.name))
                {
                    Root.name = "Text3D" + itemDataText.Id;
                }
                else
                {
                    Root.name = Root.name + itemDataText.Id;
                }

                if (parent != null)
                {
                    // worldPositionStays is false, so the local transform applied next is taken
                    // relative to the parent.
                    Root.transform.SetParent(parent.transform, false);
                }
                transModel = Root.transform;
                transModel.localPosition = LocalPosition;
                transModel.localRotation = Quaternion.Euler(LocalRotation);
                transModel.localScale = LocalScale;
                CopyTextOjbectCollider(Root);
                TextObjectInfo textObjectInfo = Root.GetComponent<TextObjectInfo>();
                // The laid-out paragraphs, depth and size are read back so the data matches the
                // built model; Width and Height pass through their MinSize clamps.
                ParagraphInfo = textObjectInfo.paragraphInfo;
                Depth = textObjectInfo.depth;
                Width = textObjectInfo.width;
                Height = textObjectInfo.height;
                base.Create(parent, callback);
                if (onEndCreate != null)
                {
                    onEndCreate(this);
                }
                if (callback == null)
                {
                    return;
                }
                callback();
            }
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        #region HyperlinkInstance

        public void HyperlinkInvoke(bool isClick)
        {
            // A click uses the character under the mouse; if that character has no link, the link
            // from GetHyperlinkData is invoked instead.
            if (isClick)
            {
                IHyperlinkData hyperlinkData;
                CharInfo charInfo = GetMousePositionCharHyperlink(out hyperlinkData);
                if (charInfo != null && hyperlinkData != null)
                {
                    HyperlinkModule.Instance.InvokeHyperlink(hyperlinkData);
                    LinkHyperlinkCharEffect(hyperlinkData, charInfo);
                }
                else
                {
                    HyperlinkModule.Instance.InvokeHyperlink(GetHyperlinkData());
                }
            }
            else
            {
                // Without a click, an input that holds links acts only when it is focused, and
                // only on the selected character's link; an input with no links falls back to
                // GetHyperlinkData.
                FlyingText3DInput flyingText3DInput = Root.GetComponent<FlyingText3DInput>();
                if (flyingText3DInput.HasHyperlink)
                {
                    if (flyingText3DInput.IsFocus)
                    {
                        CharInfo charInfo = flyingText3DInput.GetChooseHyperlinkCharInfo();

                        if (charInfo != null && charInfo.hyperlinkInfo.hasHyperlink)
                        {
                            HyperlinkModule.Instance.InvokeHyperlink(charInfo.hyperlinkInfo.hyperlinkData);
                            LinkHyperlinkCharEffect(charInfo.hyperlinkInfo.hyperlinkData, charInfo);
                        }
                    }
                }
                else
                {
                    HyperlinkModule.Instance.InvokeHyperlink(GetHyperlinkData());
                }
            }
        }

        public CharInfo GetMousePositionCharHyperlink(out IHyperlinkData hyperlinkData)
        {
            hyperlinkData = null;
            CharInfo charInfo = null;
            TextObjectInfo textObject = transModel.GetComponentInChildren<TextObjectInfo>();
            if (textObject != null)
            {
                var ret = _tempFindWordInfo;
                // The mouse hit test runs at most once per frame; further calls in the same frame
                // reuse the stored result.
                if (_frame != Time.frameCount)
                {
                    ret = textObject.GetMouseWord(transModel, true);
                    _tempFindWordInfo = ret;
                    _frame = Time.frameCount;
                }
                // The character under the mouse is returned even when it has no link;
                // hyperlinkData then stays null.
                if (ret.wordInfo != null && ret.isMousePositionWord)
                {
                    charInfo = ret.wordInfo.charInfo;
                    if (ret.wordInfo.hasHyperlink)
                    {
                        hyperlinkData = ret.wordInfo.hyperlinkInfo.hyperlinkData;
                    }
                }
            }

            return charInfo;
        }

        public void LinkHyperlinkCharEffect(IHyperlinkData hyperlinkData, CharInfo charInfo)
        {
            if (hyperlinkData == null || charInfo == null)
            {
                return;
            }

            List<CharInfo> charInfos = ParagraphHelper.GetRangeCharInfos(ParagraphInfo,0, Text.Length);
            // If the clicked character is not in the list, nothing is marked and no rebuild
            // happens.
            int index = charInfos.IndexOf(charInfo);
            if (index > -1)
            {
                // Marks the run of neighbouring characters that share an equal link, walking
                // forward and then backward from the clicked one and stopping at the first
                // character that lacks it. With a b c d where b and c share the link, clicking c
                // marks c and stops at d, then marks b and stops at a.
                for (int i = index; i < charInfos.Count; i++)
                {
                    if (charInfos[i].hasHyperlink && charInfos[i].hyperlinkInfo.hyperlinkData.Equals(hyperlinkData))
                    {
                        charInfos[i].hyperlinkInfo.isClicked = true;
                    }
                    else
                    {
                        break;
                    }
                }

                for (int i = index - 1; i >= 0; i--)
                {
                    if (charInfos[i].hasHyperlink && charInfos[i].hyperlinkInfo.hyperlinkData.Equals(hyperlinkData))
                    {
                        charInfos[i].hyperlinkInfo.isClicked = true;
                    }
                    else
                    {
                        break;
                    }
                }

                // Rebuilds so the clicked state shows on the model.
                UpdateText(false);
            }
        }


        public bool CanSetHyperlink
        {
            get
            {
                bool ret = false;
                bool hasFocus = false;
                // A focused input decides through CanHyperlink; otherwise the result is true
                // whenever item data exists.
                if (Root != null)
                {
                    FlyingText3DInput flyingText3DInput = Root.GetComponent<FlyingText3DInput>();
                    if (flyingText3DInput != null && flyingText3DInput.IsFocus)
                    {
                        hasFocus = true;
                        ret = flyingText3DInput.CanHyperlink;
                    }
                }
                if (hasFocus == false)
                {
                    if (itemDataText != null)
                    {
                        ret = true;
                    }
                }
                return ret;
            }
        }

        public void SetHyperlinkData(IHyperlinkData hyperlinkData)
        {
            //修改当前选中的超链接。
            bool hasFocus = false;
            if (Root != null)
            {
                FlyingText3DInput flyingText3DInput = Root.GetComponent<FlyingText3DInput>();
                if (flyingText3DInput != null && flyingText3DInput.IsFocus)
                {
                    hasFocus = true;
                    // A null link is passed along with an empty name.
                    flyingText3DInput.SetHyperlinkData(hyperlinkData, hyperlinkData == null ? string.Empty : hyperlinkData.HyperlinkName);
                }
            }
            //修改整段设置的超链接。
            if (hasFocus == false)
            {
                if (itemDataText != null)
                {
                    itemDataText.HyperLinkData = hyperlinkData;
                }
            }
        }

        /// <summary>
        /// 获取超链接数据，如果有选中的，取选中的超链接数据，如果没有，取整段设置的超链接数据
        /// </summary>
        /// <returns></returns>
        public IHyperlinkData GetHyperlinkData()
        {
            IHyperlinkData ret = null;
            bool hasFocus = false;
            if (Root != null)
            {
                FlyingText3DInput flyingText3DInput = Root.GetComponent<FlyingText3DInput>();
                if (flyingText3DInput != null && flyingText3DInput.IsFocus)
                {
                    hasFocus = true;
                    ret = flyingText3DInput.HyperlinkData;
                }
            }
            if (hasFocus == false)
            {
                if (itemDataText != null)
                {
                    ret = itemDataText.HyperLinkData;
                }
            }
            return ret;
        }

        public IHyperlinkCopyData GetCopyHyperlinkData()
        {
            IHyperlinkCopyData ret = null;
            bool hasFocus = false;
            if (Root != null)
            {
                FlyingText3DInput flyingText3DInput = Root.GetComponent<FlyingText3DInput>();
                if (flyingText3DInput != null && flyingText3DInput.IsFocus)
                {
                    hasFocus = true;
                    ret = flyingText3DInput.CopyHyperlinkData();
                }
            }
            if (hasFocus == false)
            {
                if (itemDataText != null)
                {
                    HyperlinkCopyData copyData = null;
                    string copyText = string.Empty;
                    IHyperlinkData hyperlinkData = itemDataText.HyperLinkData;
                    // Only file and URL links produce copy text; other link types, or an empty
                    // path or URL, yield null.
                    if (hyperlinkData is HyperlinkOpenFileData)
                    {
                        copyText = (hyperlinkData as HyperlinkOpenFileData).FilePath;
                    }
                    else if (hyperlinkData is HyperlinkOpenURLData)
                    {
                        copyText = (hyperlinkData as HyperlinkOpenURLData).Url;
                    }
                    if (!string.IsNullOrEmpty(copyText))
                    {
                        copyData = new HyperlinkCopyData(hyperlinkData, copyText);
                    }
                    ret = copyData;
                }
            }
            return ret;
        }

        public void DeleteHyperlink()
        {
            bool hasFocus = false;
            // Removes the selection's link when the input is focused, otherwise the item's own
            // link.
            if (Root != null)
            {
                FlyingText3DInput flyingText3DInput = Root.GetComponent<FlyingText3DInput>();
                if (flyingText3DInput != null && flyingText3DInput.IsFocus)
                {
                    hasFocus = true;
                    flyingText3DInput.CancelHyperlink();
                }
            }
            if (hasFocus == false)
            {
                if (itemDataText != null)
                {
                    itemDataText.HyperLinkData = null;
                }
            }
        }

        #endregion
    }
}
