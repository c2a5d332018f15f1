/*
 * Builds and refreshes 3D text GameObjects from FreeType font faces loaded through SharpFont, and
 * answers font-metric questions for layout code. Initialize loads a fallback "specific" face first
 * and the main font dictionary second. CheckSetup runs Initialize lazily before GetObject does any
 * work. GetObject turns a TextInfo into an Attribute and hands mesh building to GenerateText; it
 * then applies bending, highlight, background, fill and pool registration. GetFont resolves family
 * names through two static caches, falling back to the default font. The metric helpers scale font
 * units by fontSize / unitsPerEM, and every member shares the same static font state.
 */
namespace PriviZo.FlyingText3D
{
    using PriviZo.FlyingText3D.Bend;
    using PriviZo.Hyperlink;
    using SharpFont;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using UnityEngine;

    /// <summary>
    /// All font state lives in static fields shared by every caller; the finalizer is the only
    /// instance member, and it releases those shared faces whenever any instance is collected.
    /// </summary>
    public class FlyingText
    {
        /// <summary>
        /// Reads and writes go straight to Text3DSetting.FontName, so setting this changes the
        /// default that GetFont and GetGenerateFont fall back to.
        /// </summary>
        [Obsolete("Plase use Text3DSetting.FontName replace.")]
        public static string DefaultFontName
        {
            get { return Text3DSetting.FontName; }
            set { Text3DSetting.FontName = value; }
        }

        /// <summary>
        /// 当以前字体无法使用时，替换的专用字体。
        /// </summary>
        public static SharpFontInfo SpecificCharacterFontInfo
        {
            get { return _specificCharacterFontInfo; }
        }

        /// <summary>
        /// 所有字体的信息
        /// </summary>
        public static Dictionary<string, SharpFontInfo> FontInfo
        {
            // Returns the live dictionary reference; RefreshFontDisplayFamily replaces _fontInfo
            // with a newly sorted dictionary, so a reference taken earlier keeps the old keys.
            get { return _fontInfo; }
        }

        /// <summary>
        /// 是否已初始化
        /// </summary>
        internal static bool IsInitialized
        {
            // Stays false when Initialize finds no fonts, so CheckSetup calls Initialize again on
            // every later request.
            get { return _initialized; }
        }

        public const float AccumulationScale = 1.25f;

        /// <summary>
        /// 下一个顿号或逗号在逗号前使用
        /// </summary>
        public static int[] PhraseAdsorbentCharCode = new int[] { 33, 34, 39, 41, 44, 46, 58, 59, 63, 93, 125, 249, 252 };

        /// <summary>
        /// 出现一次的标点
        /// </summary>
        [Obsolete("Please use Text3DSetting.PostPunctuation replace.")]
        public static char[] OverflowOnceCharCode = Text3DSetting.PostPunctuation;

        /// <summary>
        /// 竖版要处理问题的字符，加偏移在一个Tag里处理
        /// </summary>
        internal static char[] VerticalOffsetGlyph = new char[] { '，', '。', '、', '；', '：', '？', '！' };

        /// <summary>
        /// 竖版旋转展示字符
        /// </summary>
        private static char[] RotateInVertical = new char[] { '【', '】', '《', '》', '（', '）', '—' };

        /// <summary>
        /// 是否正确初始化状态
        /// </summary>
        private static bool _initialized = false;
        /// <summary>
        /// Set by Initialize when loading produced no fonts; CheckSetup reads it to decide whether
        /// to report failure.
        /// </summary>
        private static bool _noFontsAvailable = false;
        /// <summary>
        /// Fallback face, loaded from the configured path or the project folder, or else taken from
        /// the first entry of _fontInfo. GetFont matches family names against it, and
        /// GetGenerateFont uses it for characters missing from the requested font.
        /// </summary>
        private static SharpFontInfo _specificCharacterFontInfo;
        /// <summary>
        /// Keyed by font name; after RefreshFontDisplayFamily the keys are the display names chosen
        /// for the given languages.
        /// </summary>
        private static Dictionary<string, SharpFontInfo> _fontInfo;

        //去除换行，回车，双引号，单引号
        public static readonly char[] _removeChars = new char[] { '\n', '\r', '"', '\'', '\t' };

        /// <summary>
        /// Names that GetFont failed to match in FontInfo. Once a name is listed, later lookups
        /// skip the search and go straight to the default font or null; no code here removes
        /// entries.
        /// </summary>
        private static List<string> OSWithoutFontList = new List<string>();
        /// <summary>
        /// Cache from requested name to resolved font. Values can be null, because GetFont stores
        /// whatever it resolved, so readers check for null before trusting a hit.
        /// </summary>
        private static Dictionary<string, SharpFontInfo> OSGetFontList = new Dictionary<string, SharpFontInfo>();

        /// <summary>
        /// Non-null while a delayed unload is pending, which keeps UnloadUnusedAssets from
        /// scheduling a second one.
        /// </summary>
        private static ND3DPPTCommon.Task _task = null;

        /// <summary>
        /// Filled by Initialize only after fonts load; it stays null until a successful
        /// initialisation. Keys are lowercase and looked up with the default case-sensitive
        /// comparer.
        /// </summary>
        public static Dictionary<string, Color> _colorDictionary;

        /// <summary>
        /// Disposes every face in the shared dictionary and clears the static references. The
        /// specific face is disposed only when _fontInfo was still set, so a second finalizer run
        /// finds nothing to release.
        /// </summary>
        ~FlyingText()
        {
            if (_fontInfo != null)
            {
                foreach (var vFont in _fontInfo)
                {
                    vFont.Value.DisposeFace();
                }
                _fontInfo = null;

                if (_specificCharacterFontInfo != null)
                {
                    _specificCharacterFontInfo.DisposeFace();
                    _specificCharacterFontInfo = null;
                }
            }
        }

        /// <summary>
        /// 初始化所有字体
        /// </summary>
        public static void Initialize(List<byte[]> fontsByte = null)
        {
            // Only a successful run sets _initialized, so a run that found no fonts leaves it
            // false and the next call reloads everything.
            if (_initialized)
            {
                return;
            }

            // The specific face is loaded before the main fonts so that the null check further
            // down can tell whether any fallback exists. The configured path is tried first; an
            // empty path, or one that fails to open, falls back to the first .ttf in the project
            // folder.
            string specificFontPath = InstallFreetype.GetSpecificFontPath();
            if (string.IsNullOrEmpty(specificFontPath))
            {
                LoadProjectSpecificFont();
            }
            else
            {
                if (!LoadSpecificFont(specificFontPath))
                {
                    LoadProjectSpecificFont();
                }
            }

            // An exception from LoadFont.Load is logged and replaced by an empty dictionary, so
            // control still reaches the zero-count check below.
            try
            {
                _fontInfo = LoadFont.Load(fontsByte);
            }
            catch (Exception ex)
            {
                _fontInfo = new Dictionary<string, SharpFontInfo>();
                Log.LogError(ex);
            }

            // With no fonts the method returns before building the colour table or setting
            // _initialized, leaving the class uninitialised.
            if (_fontInfo == null || _fontInfo.Count == 0)
            {
                _noFontsAvailable = true;
                _initialized = false;
                Log.LogError("Font count is zero.");
                return;
            }
            _noFontsAvailable = false;

            // When neither the path nor the project folder produced a face, the first entry in the
            // dictionary's enumeration order becomes the fallback.
            if (_specificCharacterFontInfo == null)
            {
                if (_fontInfo.Count > 0)
                {
                    _specificCharacterFontInfo = _fontInfo.ElementAt(0).Value;
                }
            }

            _colorDictionary = new Dictionary<string, Color>()
            {
                { "red", Color.red },
                { "green", Color.green },
                { "blue", Color.blue },
                { "white", Color.white },
                { "black", Color.black },
                { "yellow", Color.yellow },
                { "cyan", Color.cyan },
                { "magenta", Color.magenta },
                { "gray", Color.gray },
                { "grey", Color.grey }
            };

            // Set last, so every early return above leaves the class uninitialised.
            _initialized = true;
        }

        /// <summary>
        /// Creates the shared FreeType Library on first use, opens the face from the file, and
        /// records its names and display name at index 0. Any exception turns into false so that
        /// Initialize can try the project folder next.
        /// </summary>
        private static bool LoadSpecificFont(string specificFontPath)
        {
            try
            {
                if (LoadFont.library == null)
                {
                    LoadFont.library = new Library();
                }
                var face = new Face(LoadFont.library, specificFontPath);
                LoadFont.InitFace(face);

                _specificCharacterFontInfo = new SharpFontInfo();
                Dictionary<int, string> _allFullName;
                LoadFont.GetFontNames(face, out _allFullName);
                _specificCharacterFontInfo.SetFont(face, specificFontPath, _allFullName);
                _specificCharacterFontInfo.displayName = LoadFont.GetDisplayName(_allFullName);
                _specificCharacterFontInfo.indexInList = 0;
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same steps as the path overload, but the face is read from memory at face index 0 and no
        /// file path is passed to SetFont.
        /// </summary>
        private static bool LoadSpecificFont(byte[] fontFileBytes)
        {
            try
            {
                if (LoadFont.library == null)
                {
                    LoadFont.library = new Library();
                }
                var face = new Face(LoadFont.library, fontFileBytes, 0);
                LoadFont.InitFace(face);

                _specificCharacterFontInfo = new SharpFontInfo();
                Dictionary<int, string> _allFullName;
                LoadFont.GetFontNames(face, out _allFullName);
                _specificCharacterFontInfo.SetFont(face, null, _allFullName);
                _specificCharacterFontInfo.displayName = LoadFont.GetDisplayName(_allFullName);
                _specificCharacterFontInfo.indexInList = 0;
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 加载项目特定字体 否则加载最后一个
        /// </summary>
        private static void LoadProjectSpecificFont()
        {
            // Looks only at top-level *.ttf files and loads the first path that Directory.GetFiles
            // returns. LoadSpecificFont swallows its own errors, so this catch covers only the
            // file read.
            string dirPath = InstallFreetype.ProjectSpecificFontFolder;
            if (Directory.Exists(dirPath))
            {
                var projectSpecificFonts = Directory.GetFiles(dirPath, "*.ttf", SearchOption.TopDirectoryOnly);
                if (projectSpecificFonts.Length > 0)
                {
                    try
                    {
                        LoadSpecificFont(File.ReadAllBytes(projectSpecificFonts[0]));
                    }
                    catch
                    {
                        Log.LogError("Failed Read Project Specific Font.");
                    }
                }
            }
        }

        /// <summary>
        /// Returns false only when a lazy Initialize ran and found no fonts; once initialised, it
        /// returns true without further checks.
        /// </summary>
        private static bool CheckSetup()
        {
            if (!_initialized)
            {
                Initialize();
                if (_noFontsAvailable)
                {
                    Log.LogError("No fonts have been defined. Please add at least one font to the Text3D inspector.");
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 获取Text3D 渲染对象
        /// </summary>
        /// <param name="text">要渲染的文本</param>
        /// <param name="textInfo">文本控制参数</param>
        /// <param name="separateObjects">为true时将将每个文本渲染数据设置为子Object</param>
        /// <param name="combineCollider">当separateObjects为true是,此参数才有意义, Collider是否合并</param>
        /// <returns>返回由Text3D生成的文本Object</returns>
        [Obsolete("Please use FlyingText.GetObject(GameObject textObject, GameObject parent, TextInfo textInfo, bool update) replace.")]
        public static GameObject GetObject(string text, TextInfo textInfo, bool separateObjects, bool combineCollider = true)
        {
            // The text argument is passed on but never used; the rendered text comes from
            // textInfo.text. This overload creates a new object because update is false.
            return GetObject(null, text, textInfo, separateObjects, combineCollider, false);
        }

        [Obsolete("Please use FlyingText.GetObject(GameObject textObject, GameObject parent, TextInfo textInfo, bool update) replace.")]
        public static GameObject UpdateObject(GameObject textObject, string text, TextInfo textInfo, bool separateObjects, bool combineCollider = true)
        {
            // Same as the obsolete GetObject, except update is true, so an existing textObject is
            // rebuilt in place.
            return GetObject(textObject, text, textInfo, separateObjects, combineCollider, true);
        }


        /// <summary>
        /// 返回只有一个combineMaterial的Object
        /// </summary>
        /// <param name="textObject">已有的文字物体</param>
        /// <param name="parent">父物体</param>
        /// <param name="textInfo">文本控制参数</param>
        /// <param name="update">是否是更新文本</param>
        /// <returns>合并mesh后的文字物体</returns>
        public static GameObject GetObject(GameObject textObject, GameObject parent, TextInfo textInfo, bool update = false)
        {
            // When no fonts exist, the caller's object is returned unchanged and nothing is built.
            if (!CheckSetup())
                return textObject;

            if (textInfo.text == null)
            {
                Log.LogError("Text can't null.");
                return textObject;
            }

            // ParseToAttribute also clamps textInfo.richInfo.depth to at least 0 as a side effect.
            Attribute attribute = ParseToAttribute(textInfo);
            TextObjectInfo vTextInfo = null;

            GameObject go = textObject;
            // The update path runs only when update is true and an object exists; in every other
            // case GetObjectCombine builds the object, passing along any textObject.
            if ((update) && textObject != null)
            {
                vTextInfo = go.GetComponent<TextObjectInfo>();
                if (vTextInfo != null)
                {
                    // The old bend is cleared before UpdateObjectCombine rebuilds the mesh, and a
                    // new TextBendWhole is created afterwards from the stored bendAngle.
                    if (vTextInfo.textBend != null)
                    {
                        vTextInfo.textBend.Clear();
                        vTextInfo.textBend = null;
                    }
                }
                go = GenerateText.UpdateObjectCombine(textObject, textInfo.text, attribute);
                if (vTextInfo != null)
                {
                    // An angle of 0 leaves textBend null, so no bend is applied to the rebuilt
                    // mesh.
                    if (vTextInfo.bendAngle != 0)
                    {
                        vTextInfo.textBend = new TextBendWhole();
                        // A positive angle bends up and a negative angle bends down, about the
                        // centre; the magnitude is the bend amount.
                        vTextInfo.textBend.Bend(go, Mathf.Abs(vTextInfo.bendAngle), vTextInfo.bendAngle > 0 ? BendDirection.Up : BendDirection.Down, BendAnchor.Center);
                    }
                }
            }
            else
            {
                // On the create path the text becomes a child of parent while keeping its local
                // transform. The parent's own position, rotation and scale are then taken from
                // textInfo, and the box colliders are moved up to the parent.
                go = GenerateText.GetObjectCombine(textObject, textInfo.text, attribute);
                if (parent != null)
                {
                    if (go != null)
                    {
                        go.transform.SetParent(parent.transform, false);
                        parent.transform.localPosition = textInfo.parentLocalPosition;
                        parent.transform.localRotation = Quaternion.Euler(textInfo.parentLocalRotation);
                        parent.transform.localScale = textInfo.parentLocalScale;
                        // CopyCollider destroys the colliders it copies from go, so after this
                        // call the colliders exist only on parent.
                        CopyCollider(go, parent);
                    }
                }
                // go can be null here, so the component lookup is guarded.
                vTextInfo = go != null ? go.GetComponent<TextObjectInfo>() : null;
                if (vTextInfo != null)
                {
                    if (vTextInfo.bendAngle == 0)
                    {
                        vTextInfo.textBend = null;
                    }
                    else
                    {
                        // A negative angle such as -30 bends Down by 30 about the centre, and +30
                        // bends Up by 30.
                        TextBendWhole tbw = new TextBendWhole();
                        tbw.Bend(go, Mathf.Abs(vTextInfo.bendAngle), vTextInfo.bendAngle > 0 ? BendDirection.Up : BendDirection.Down, BendAnchor.Center);
                        vTextInfo.textBend = tbw;
                    }
                }
            }

            // Highlight colours need a built object; UpdateBackgroundColor checks for null by
            // itself.
            if (go != null)
            {
                GenerateText.Generate3DTextHighlightColor(vTextInfo);
            }
            UpdateBackgroundColor(go);

            // While the text is being typed, fillFull resets TextRoot to zero position and unit
            // scale instead of running FillFullText. When typing is over, FillFullText.Fill scales
            // the text to fill the box.
            if (textInfo.isInputing)
            {
                if (textInfo.fillFull)
                {
                    if (go != null)
                    {
                        //调整textRoot的位置和缩放
                        Transform textRoot = go.transform.Find("TextRoot");
                        if (textRoot != null)
                        {
                            textRoot.localPosition = Vector3.zero;
                            textRoot.localScale = Vector3.one;
                        }
                    }
                }
            }
            else
            {
                if (textInfo.fillFull)
                {
                    FillFullText.Fill(vTextInfo);
                }
            }

            // vTextInfo is passed to the pool even when it is null.
            TextObjectPool.Add(vTextInfo);

            // The flag is cleared before UpdateActiveText runs, so each 2D font change triggers
            // one refresh of the active texts.
            if (vTextInfo != null && vTextInfo.Font2DChange)
            {
                vTextInfo.Font2DChange = false;
                TextObjectPool.UpdateActiveText();
            }

            return go;
        }

        /// <summary>
        /// 替换文本
        /// 不用重新创建
        /// </summary>
        /// <param name="textObject"></param>
        /// <param name="text"></param>
        public static void ReplaceText(GameObject textObject, string text)
        {
            // A null object does nothing. Null or empty text becomes "", and any NUL characters
            // are stripped before parsing.
            if (textObject != null)
            {
                if (text == null || text == string.Empty)
                {
                    text = "";
                }

                //去除空字符
                text = text.Replace("\0", "");

                // GetComponentInChildren also checks the object itself, so the info can sit on
                // textObject or on any child.
                TextObjectInfo vTextInfo = textObject.GetComponentInChildren<TextObjectInfo>();
                if (vTextInfo != null)
                {
                    // The new text is parsed with the object's existing rich-text settings and
                    // split into paragraphs. Each paragraph gets an index counting from 0 and
                    // inherits justify, line spacing and number type from the object's
                    // paragraphExtend.
                    List<CharInfo> charInfos = AnalysisUtility.ParseText(text, vTextInfo.richInfo);
                    //分段处理
                    List<List<CharInfo>> charInfoList = ParagraphHelper.SplitParagraph(charInfos);

                    List<Paragraph> paragraphList = new List<Paragraph>();
                    for (int index = 0; index < charInfoList.Count; index++)
                    {
                        Paragraph paragraph = new Paragraph();
                        paragraph.index = index;
                        paragraph.paragraphExtend.justify = vTextInfo.paragraphExtend.justify;
                        paragraph.paragraphExtend.lineSpacing = vTextInfo.paragraphExtend.lineSpacing;
                        paragraph.textNumberInfo.NumberType = vTextInfo.paragraphExtend.numberType;
                        paragraph.InsertCharInfo(charInfoList[index]);
                        paragraphList.Add(paragraph);
                    }

                    // The new text and paragraphs are stored first, because the object is rebuilt
                    // from TextInfo.ParseTextInfo(vTextInfo). The rebuild runs GetObject with no
                    // parent and update false, so the create path regenerates the existing object.
                    vTextInfo.text = text;
                    vTextInfo.paragraphInfo = paragraphList;
                    GetObject(vTextInfo.gameObject, null, TextInfo.ParseTextInfo(vTextInfo), false);
                }
            }
        }

        /// <summary>
        ///返回只有一个combineMaterial的Object
        /// </summary>
        /// <param name="s">要拼的文字</param>
        /// <param name="textInfo">需要传入textInfo.localPosition和textInfo.LocalRotation</param>
        /// <param name="separateObjects">是否对每个字都有一个GameObject，作为child</param>
        /// <param name="combineCollider">separateObjects开启时，是否也会Combine Colider</param>
        ///  <param name="update">是否是更新文本</param>
        /// <returns>合并mesh后的文字物体</returns>
        [Obsolete("Please use FlyingText.GetObject(GameObject textObject, GameObject parent, ITextInfo textInfo, bool update) replace.")]
        public static GameObject GetObject(GameObject textObject, string s, TextInfo textInfo, bool separateObjects, bool combineCollider, bool update = false)
        {
            // s, separateObjects and combineCollider are ignored; only textObject, textInfo and
            // update are forwarded, with no parent.
            return GetObject(textObject, null, textInfo, update);
        }

        [Obsolete("Please use ParseToAttribute(TextInfo textInfo) replace.")]
        public static Attribute ParseToAttribute(TextInfo textInfo, bool separateObjects, bool combineCollider)
        {
            // Both flags are dropped; the result is the same as the single-argument overload.
            return ParseToAttribute(textInfo);
        }

        /// <summary>
        /// Copies the per-text fields from textInfo, but resolution, anchor, zAnchor and the three
        /// materials come from the global Text3DSetting rather than from textInfo.
        /// </summary>
        public static Attribute ParseToAttribute(TextInfo textInfo)
        {
            Attribute att = new Attribute();
            att.text = textInfo.text;
            att.richInfo = textInfo.richInfo;
            // Writes back to the caller's textInfo.richInfo, clamping a negative depth to 0 before
            // separateEdge reads it below.
            textInfo.richInfo.depth = textInfo.richInfo.depth < 0 ? 0 : textInfo.richInfo.depth;
            att.backColor = textInfo.backColor;
            att.hasBackColor = textInfo.hasBackColor;
            att.textDirection = textInfo.textDirection;
            att.maxWidth = textInfo.maxWidth;
            att.resolution = Text3DSetting.Resolution;
            att.verticalAlign = textInfo.verticalAlign;
            att.anchor = Text3DSetting.TextAnchor;
            att.zAnchor = Text3DSetting.ZAnchor;
            // Edges are separated only for text with a positive depth; flat text never separates
            // them.
            att.separateEdge = textInfo.separateEdge && textInfo.richInfo.depth > 0;
            att.material = Text3DSetting.FontMaterial;
            att.richEffectMaterial = Text3DSetting.RichEffectMaterial;
            att.edgeMaterial = Text3DSetting.EdgeMaterial;
            att.padding = textInfo.padding;
            att.defaultPadding = textInfo.defaultPadding;
            att.localPosition = textInfo.localPosition;
            att.localRotation = textInfo.localRotation;
            att.parentLocalPosition = textInfo.parentLocalPosition;
            att.parentLocalRotation = textInfo.parentLocalRotation;
            att.parentLocalScale = textInfo.parentLocalScale;
            att.splitWord = textInfo.splitWord;
            att.tabWidth = textInfo.tabWidth;
            att.bendAngle = textInfo.bendAngle;
            att.fillFull = textInfo.fillFull;
            att.textAdaption = textInfo.textAdaption;
            att.paragraphInfo = textInfo.paragraphInfo;
            att.paragraphExtend = textInfo.paragraphExtend;
            att.minSize = textInfo.minSize;
            att.columnCount = textInfo.columnCount;
            att.columnInterval = textInfo.columnInterval;
            att.effectBackTypeEnum = textInfo.effectBackTypeEnum;
            att.particleValue = textInfo.particleValue;
            att.isInfinityLineWidth = textInfo.isInfinityLineWidth;
            att.isInputing = textInfo.isInputing;

            // A non-positive size along the line direction means unlimited, unless
            // isInfinityLineWidth is set. For example, Horizontal with textWidth 0 gives
            // float.MaxValue, Vertical with textWidth 0 keeps 0, and Vertical with textHeight -1
            // gives float.MaxValue.
            att.textWidth = (textInfo.textWidth <= 0 && (!(IsVertical(textInfo.textDirection) || textInfo.isInfinityLineWidth))) ? float.MaxValue : textInfo.textWidth;
            att.textHeight = (textInfo.textHeight <= 0 && (IsVertical(textInfo.textDirection) && !textInfo.isInfinityLineWidth)) ? float.MaxValue : textInfo.textHeight;
            return att;
        }

        /// <summary>
        /// Pairs colliders by index, reusing the target's existing colliders and adding new ones
        /// when it has fewer. Each source collider is passed to Destroy, which Unity carries out at
        /// the end of the frame. Extra colliders already on the target are left alone.
        /// </summary>
        private static void CopyCollider(GameObject from, GameObject to)
        {
            BoxCollider[] fromBoxCollider = from.GetComponents<BoxCollider>();
            BoxCollider[] toBoxCollider = to.GetComponents<BoxCollider>();

            for (int index = 0; index < fromBoxCollider.Length; index++)
            {
                BoxCollider boxCollider = null;
                if (index < toBoxCollider.Length)
                {
                    boxCollider = toBoxCollider[index];
                }
                else
                {
                    boxCollider = to.AddComponent<BoxCollider>();
                }

                boxCollider.center = fromBoxCollider[index].center;
                boxCollider.size = fromBoxCollider[index].size;
                UnityEngine.Object.Destroy(fromBoxCollider[index]);
            }
        }

        /// <summary>
        /// 是否是竖版文本
        /// </summary>
        /// <param name="textDirection">文本方向</param>
        /// <returns>为true竖版</returns>
        public static bool IsVertical(TextDirection textDirection)
        {
            // Vertical, Rotate90, Rotate270 and Accumulation all count as vertical layouts;
            // Horizontal and any other value return false.
            switch (textDirection)
            {
                case TextDirection.Horizontal:
                    return false;
                case TextDirection.Vertical:
                case TextDirection.Rotate90:
                case TextDirection.Rotate270:
                case TextDirection.Accumulation:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// 获取字符宽度
        /// </summary>
        /// <param name="character">字符</param>
        /// <param name="fontFamilyName">字体名字</param>
        /// <returns></returns>
        public static float GetCharWidth(char character, string fontFamilyName)
        {
            // An unknown family falls back to the default font through GetFont. The result is the
            // glyph's stored advanceX with no fontSize scaling applied, and 0 when
            // SetGlyphBaseData fails or no font exists.
            SharpFontGlyph fontGlyph = null;
            SharpFontInfo fontInfo = GetFont(fontFamilyName);
            if (fontInfo != null)
            {
                if (!fontInfo.SetGlyphBaseData(character))
                {
                    return 0;
                }
                fontGlyph = fontInfo.glyphs[character];
                return fontGlyph.advanceX;
            }
            return 0;
        }

        /// <summary>
        /// 获取字库中最大的字符宽高-没考虑Patch情况
        /// </summary>
        /// <param name="fontFamilyName">字体名字</param>
        /// <param name="fontSize">文字大小</param>
        /// <param name="characterSpacing">文字间距</param>
        /// <param name="maxCharWidth">字符最大宽度</param>
        /// <param name="maxCharHeight">字符最大高度</param>
        public static void GetFontMaxCharWidthAndHeight(string fontFamilyName, float fontSize, float characterSpacing,
            out float maxCharWidth, out float maxCharHeight)
        {
            // Both outputs stay 0 when no font is found. Width uses the font-wide xMax-xMin box
            // scaled by fontSize / unitsPerEM: with unitsPerEM 2048, fontSize 32 and a box of 4096
            // units, the width is 64 plus characterSpacing.
            maxCharWidth = 0;
            maxCharHeight = 0;
            SharpFontInfo fontInfo = GetFont(fontFamilyName);
            if (fontInfo != null)
            {
                float pixelRatio = 1f / fontInfo.unitsPerEM;
                float vScale = pixelRatio * fontSize;

                float vRenderWidth = (fontInfo.fontXMax - fontInfo.fontXMin) * vScale;
                float vRenderHeight = (fontInfo.lineHeight) * vScale;

                maxCharWidth = vRenderWidth + characterSpacing;
                maxCharHeight = vRenderHeight;
            }
        }

        /// <summary>
        /// 获取字符高度
        /// </summary>
        /// <param name="fontFamilyName">字体名字</param>
        /// <param name="fontSize">文字大小</param>
        /// <param name="lineSpacing">行间距</param>
        /// <param name="fixedLineSpacing">行间距是否固定值</param>
        /// <returns></returns>
        public static float GetLineHeight(string fontFamilyName, float fontSize, float lineSpacing = 1f, bool fixedLineSpacing = false)
        {
            // With fixedLineSpacing the spacing value is returned as an absolute height and no
            // font is looked up.
            if (fixedLineSpacing)
            {
                return lineSpacing;
            }

            SharpFontInfo fontInfo = GetFont(fontFamilyName);
            if (fontInfo == null)
            {
                Log.LogError("Can't get font by font name is " + fontFamilyName);
                return 0;
            }
            // Scales the font line height by lineSpacing: lineHeight 2400, unitsPerEM 2000,
            // fontSize 10 and lineSpacing 1.5 give 2400 × 1.5 × 10 / 2000 = 18.
            float pixelRatio = 1f / fontInfo.unitsPerEM;
            float vScale = pixelRatio * fontSize;
            return fontInfo.lineHeight * lineSpacing * vScale;
        }

        /// <summary>
        /// 获取某一个字体最小ascent，而不是当前字符的ascent
        /// </summary>
        /// <param name="fontFamilyName"></param>
        /// <param name="fontSize"></param>
        /// <returns></returns>
        public static float GetFontYMin(string fontFamilyName, float fontSize)
        {
            // Uses the font-wide minimum, scaled like GetLineHeight. It returns 0 after logging
            // only when GetFont finds no font at all, even with default fallback.
            SharpFontInfo fontInfo = GetFont(fontFamilyName);
            if (fontInfo == null)
            {
                Log.LogError("Can't get font by font name is " + fontFamilyName);
                return 0;
            }
            float pixelRatio = 1f / fontInfo.unitsPerEM;
            float vScale = pixelRatio * fontSize;
            return fontInfo.fontYMin * vScale;
        }

        /// <summary>
        /// 获取字体描述到最上面
        /// </summary>
        /// <param name="fontFamilyName"></param>
        /// <param name="fontSize"></param>
        /// <returns></returns>
        public static float GetFontYMax(string fontFamilyName, float fontSize)
        {
            // Font-wide top of the bounding box, scaled by fontSize / unitsPerEM, or 0 when no
            // font exists.
            SharpFontInfo fontInfo = GetFont(fontFamilyName);
            if (fontInfo == null)
            {
                Log.LogError("Can't get font by font name is " + fontFamilyName);
                return 0;
            }
            float pixelRatio = 1f / fontInfo.unitsPerEM;
            float vScale = pixelRatio * fontSize;
            return fontInfo.fontYMax * vScale;
        }

        /// <summary>
        /// 获取字体的向左到描述范围
        /// </summary>
        /// <param name="fontFamilyName"></param>
        /// <param name="fontSize"></param>
        /// <returns></returns>
        public static float GetFontXMin(string fontFamilyName, float fontSize)
        {
            // Font-wide left edge of the bounding box in scaled units, or 0 when no font exists.
            SharpFontInfo fontInfo = GetFont(fontFamilyName);
            if (fontInfo == null)
            {
                Log.LogError("Can't get font by font name is " + fontFamilyName);
                return 0;
            }
            float pixelRatio = 1f / fontInfo.unitsPerEM;
            float vScale = pixelRatio * fontSize;
            return fontInfo.fontXMin * vScale;
        }

        /// <summary>
        /// 获取字体的向右到描述范围
        /// </summary>
        /// <param name="fontFamilyName"></param>
        /// <param name="fontSize"></param>
        /// <returns></returns>
        public static float GetFontXMax(string fontFamilyName, float fontSize)
        {
            // Font-wide right edge of the bounding box in scaled units, or 0 when no font exists.
            SharpFontInfo fontInfo = GetFont(fontFamilyName);
            if (fontInfo == null)
            {
                Log.LogError("Can't get font by font name is " + fontFamilyName);
                return 0;
            }
            float pixelRatio = 1f / fontInfo.unitsPerEM;
            float vScale = pixelRatio * fontSize;
            return fontInfo.fontXMax * vScale;
        }

        /// <summary>
        /// 判断字符
        /// </summary>
        /// <param name="character">字符</param>
        /// <param name="fontFamilyName">字体名字</param>
        /// <returns>true拥有该字符</returns>
        public static bool HasCharacter(char character, string fontFamilyName)
        {
            // Looks up the font without default fallback, so an unknown family returns false
            // instead of testing the default font.
            SharpFontInfo fontInfo = GetFont(fontFamilyName, false);
            if (fontInfo != null)
            {
                return fontInfo.HasCharacter(character);
            }
            return false;
        }

        /// <summary>
        /// 计算BoxCollider
        /// </summary>
        /// <param name="textInfo">文本信息</param>
        public static void CalcBoxCollider(TextObjectInfo textInfo)
        {
            // Measures renderer bounds with the object temporarily at the world origin, unrotated,
            // and with the accumulated parent scale cancelled. The original local transform is
            // restored afterwards.
            if (textInfo == null)
            {
                return;
            }
            Transform trans = textInfo.transform;

            Vector3 localPosition = trans.localPosition;
            Quaternion localRotation = trans.localRotation;
            Vector3 localScale = trans.localScale;

            trans.position = Vector3.zero;
            trans.rotation = Quaternion.Euler(Vector3.zero);
            trans.localScale = Vector3.one;
            // With localScale at one, lossyScale equals the parents' combined scale; using its
            // inverse as localScale brings the world scale back to one. For example, parent scale
            // 2 gives localScale 0.5.
            Vector3 scale = trans.lossyScale;
            scale.x = 1 / scale.x;
            scale.y = 1 / scale.y;
            scale.z = 1 / scale.z;
            trans.localScale = scale;

            List<Renderer> renderList = new List<Renderer>();
            Vector3 center = Vector3.zero;
            Renderer[] renders = trans.GetComponentsInChildren<Renderer>();
            // Particle renderers are skipped. The start centre is the average of the remaining
            // renderer centres, and the bounds grow from a zero size there to cover every
            // renderer.
            foreach (Renderer vRenderer in renders)
            {
                if (vRenderer.GetComponent<ParticleSystem>() == null)
                {
                    center += vRenderer.bounds.center;
                    renderList.Add(vRenderer);
                }
            }
            center /= renderList.Count;

            Bounds bounds = new Bounds(center, Vector3.zero);
            foreach (var vRenderer in renderList)
            {
                bounds.Encapsulate(vRenderer.bounds);
            }

            // The first BoxCollider is the main box. It is sized from textInfo width and height,
            // its depth comes from the measured bounds with a minimum of 0.1, and its centre
            // starts at zero before anchor adjustment.
            BoxCollider[] boxColliders = trans.GetComponents<BoxCollider>();
            BoxCollider boxCollider;

            if (boxColliders == null || boxColliders.Length == 0)
            {
                boxCollider = trans.gameObject.AddComponent<BoxCollider>();
            }
            else
            {
                boxCollider = boxColliders[0];
            }

            //先统一width和height为绝对大小
            float width = textInfo.width;
            float height = textInfo.height;

            boxCollider.size = new Vector3(width, height, Mathf.Max(0.1f, bounds.size.z));
            boxCollider.center = Vector3.zero;

            trans.localPosition = localPosition;
            trans.localRotation = localRotation;
            trans.localScale = localScale;

            // True when the laid-out text plus overflow is longer than the box minus padding along
            // the line direction. For example, width 100, horizontal padding 10, realWidth 85 and
            // overflow 8 give 93 > 90, so it is true.
            bool isPaingOut = (!IsVertical(textInfo.textDirection) && (textInfo.realWidth + textInfo.lineMaxOverflowSpace) > (textInfo.width - textInfo.padding.Horizontal));
            isPaingOut = isPaingOut || (IsVertical(textInfo.textDirection) && (textInfo.realHeight + textInfo.lineMaxOverflowSpace) > (textInfo.height - textInfo.padding.Vertical));

            //实际占位范围比设置的宽大、编辑状态、自适应不开启
            if ((textInfo.fillFull ? textInfo.isInputing : true) && (textInfo.textAdaption == TextAdaption.NoAdaption || isPaingOut))
            {
                BoxCollider boxCollider2;
                // A second collider covering the real text extent is reused from index 1 or added.
                if (boxColliders == null || (boxColliders.Length < 1 + 1))
                {
                    boxCollider2 = trans.gameObject.AddComponent<BoxCollider>();
                }
                else
                {
                    boxCollider2 = boxColliders[1];
                }
                // The second box is the real size plus padding, with the overflow added along the
                // line direction, and it is never smaller than the main box on either axis.
                float boxWidth = textInfo.realWidth + textInfo.padding.Horizontal;
                float boxHeight = textInfo.realHeight + textInfo.padding.Vertical;
                if (IsVertical(textInfo.textDirection))
                {
                    boxHeight += textInfo.lineMaxOverflowSpace;
                }
                else
                {
                    boxWidth += textInfo.lineMaxOverflowSpace;
                }

                if (width > boxWidth)
                    boxWidth = width;

                if (height > boxHeight)
                    boxHeight = height;

                boxCollider2.size = new Vector3(boxWidth, boxHeight, boxCollider.size.z);
                // Offsets the second box so it shares the main box's starting edges and grows
                // along the text flow. For Horizontal, width 100, boxWidth 120 and equal heights
                // give a centre x of 10 - lineLeftExtend and a y of 0. Rotate270 grows in the
                // opposite directions.
                switch (textInfo.textDirection)
                {
                    case TextDirection.Horizontal:
                        boxCollider2.center = new Vector3((boxWidth - width) * 0.5f - textInfo.lineLeftExtend, (height - boxHeight) * 0.5f, 0);
                        break;
                    case TextDirection.Vertical:
                    case TextDirection.Rotate90:
                    case TextDirection.Accumulation:
                        boxCollider2.center = new Vector3((width - boxWidth) * 0.5f, (height - boxHeight) * 0.5f + textInfo.lineLeftExtend, 0);
                        break;
                    case TextDirection.Rotate270:
                        boxCollider2.center = new Vector3((boxWidth - width) * 0.5f, (boxHeight - height) * 0.5f - textInfo.lineLeftExtend, 0);
                        break;
                }

                AdjustCollider(textInfo, boxCollider2);
            }
            else
            {
                // When no second box is needed, an existing one at index 1 is destroyed only when
                // exactly two colliders are present.
                if (boxColliders.Length == 1 + 1)
                {
                    UnityEngine.Object.Destroy(boxColliders[1]);
                }
            }

            // The main box is anchor-adjusted last. The second box reads only the main box's size,
            // never its centre, so this order does not change the second box's shape.
            AdjustCollider(textInfo, boxCollider);
        }

        private static void AdjustCollider(TextObjectInfo textInfo, BoxCollider collider)
        {
            // Moves the centre by half the size so the box extends away from the anchor point. For
            // example, UpperLeft with size (100, 50) moves the centre from (0, 0) to (50, -25).
            // MiddleCenter, and any anchor not listed, leaves it unchanged.
            switch (textInfo.anchor)
            {
                case TextAnchor.UpperLeft:
                    collider.center += new Vector3(collider.size.x * 0.5f, -collider.size.y * 0.5f, 0);
                    break;
                case TextAnchor.UpperCenter:
                    collider.center += new Vector3(0, -collider.size.y * 0.5f, 0);
                    break;
                case TextAnchor.UpperRight:
                    collider.center += new Vector3(-collider.size.x * 0.5f, -collider.size.y * 0.5f, 0);
                    break;
                case TextAnchor.MiddleLeft:
                    collider.center += new Vector3(collider.size.x * 0.5f, 0, 0);
                    break;
                case TextAnchor.MiddleCenter:
                    break;
                case TextAnchor.MiddleRight:
                    collider.center += new Vector3(-collider.size.x * 0.5f, 0, 0);
                    break;
                case TextAnchor.LowerLeft:
                    collider.center += new Vector3(collider.size.x * 0.5f, collider.size.y * 0.5f, 0);
                    break;
                case TextAnchor.LowerCenter:
                    collider.center += new Vector3(0, collider.size.y * 0.5f, 0);
                    break;
                case TextAnchor.LowerRight:
                    collider.center += new Vector3(-collider.size.x * 0.5f, collider.size.y * 0.5f, 0);
                    break;
            }
        }

        /// <summary>
        /// Resolution order: the positive cache first, then the known-missing list, then an exact
        /// key in FontInfo. After that come an alias scan via HasFontName, a name match on the
        /// specific face, and finally the default font when fallback is allowed. The result is
        /// cached under the requested name, even when it is null. Exceptions are logged and
        /// whatever was resolved so far is returned.
        /// </summary>
        public static SharpFontInfo GetFont(string fontFamilyName, bool ifNotFontUseDefaultFont = true)
        {
            if (fontFamilyName == null)
            {
                Log.LogError("Font Family Name can't equal null.");
                return null;
            }

            SharpFontInfo vFont = null;

            try
            {
                // A cached null does not count as a hit; the name goes through resolution again.
                if (OSGetFontList.TryGetValue(fontFamilyName, out vFont) && vFont != null)
                    return vFont;

                // Names already known to be missing skip all searching. With fallback they get the
                // cached default font, or else the first font in FontInfo; without fallback they
                // get null.
                if (OSWithoutFontList.Contains(fontFamilyName))
                {
                    if (ifNotFontUseDefaultFont)
                    {
                        if (OSGetFontList.TryGetValue(Text3DSetting.FontName, out vFont))
                            return vFont;

                        if (FontInfo != null && FontInfo.Count > 0)
                            return FontInfo.ElementAt(0).Value;

                        Log.LogError("Without freetype font.");
                        return null;
                    }

                    return null;
                }

                if (FontInfo != null)
                {
                    // An exact key hit leaves vFont set, skips everything below and is cached at
                    // the end.
                    if (!FontInfo.TryGetValue(fontFamilyName, out vFont))
                    {
                        for (var i = 0; i < FontInfo.Count; i++)
                        {
                            var vPair = FontInfo.ElementAt(i);
                            if (vPair.Value.HasFontName(fontFamilyName))
                            {
                                // A font matched through one of its other names is cached under
                                // the requested name, so the next lookup hits the cache.
                                OSGetFontList[fontFamilyName] = vPair.Value;
                                return vPair.Value;
                            }
                        }

                        // A failed TryGetValue sets vFont to null, so this always tries matching
                        // the specific face by name.
                        if (vFont == null)
                        {
                            if (_specificCharacterFontInfo != null)
                            {
                                if (_specificCharacterFontInfo.HasFontName(fontFamilyName))
                                    vFont = _specificCharacterFontInfo;
                            }
                        }
                        // The name is marked missing even when a default font is returned below,
                        // so later calls take the shortcut above.
                        if (vFont == null)
                        {
                            if (!OSWithoutFontList.Contains(fontFamilyName))
                                OSWithoutFontList.Add(fontFamilyName);
                        }

                        if (ifNotFontUseDefaultFont && vFont == null)
                        {
                            if (FontInfo.Count > 0)
                            {
                                // When the default name is not a key but matches a font's other
                                // name, the global Text3DSetting.FontName is rewritten to that
                                // font's display name. The font is also cached under the new name.
                                if (!FontInfo.TryGetValue(Text3DSetting.FontName, out vFont))
                                {
                                    for (var i = 0; i < FontInfo.Count; i++)
                                    {
                                        var vPair = FontInfo.ElementAt(i);
                                        if (vPair.Value.HasFontName(Text3DSetting.FontName))
                                        {
                                            Text3DSetting.FontName = vPair.Value.displayName;
                                            OSGetFontList[Text3DSetting.FontName] = vPair.Value;
                                            return vPair.Value;
                                        }
                                    }
                                    // The last resort is the first font in the dictionary's
                                    // enumeration order.
                                    vFont = FontInfo.ElementAt(0).Value;
                                }
                            }
                            else
                            {
                                Log.LogError("Without freetype font.");
                            }
                        }
                    }
                }

                // Reached with vFont null when FontInfo is null or no fallback was found; the
                // specific face can still match by name.
                if (vFont == null)
                {
                    if (_specificCharacterFontInfo != null)
                    {
                        //Text3D特化字体包含的字符
                        if (_specificCharacterFontInfo.HasFontName(fontFamilyName))
                            vFont = _specificCharacterFontInfo;
                    }
                }

                OSGetFontList[fontFamilyName] = vFont;
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.LogException(ex);
            }
            return vFont;
        }

        /// <summary>
        /// 获取一个可生成的字体
        /// </summary>
        /// <returns> </returns>
        public static SharpFontInfo GetGenerateFont(char character, string fontFamilyName)
        {
            //指定的字体中是否含有该字符
            SharpFontInfo vFont = GetFont(fontFamilyName);

            // A null font from GetFont is returned as is. The replacement font chosen below is not
            // checked for the character.
            if (vFont != null)
            {
                if (!vFont.HasCharacter(character))
                {
                    //是否是中文
                    if (IsChinese(character))
                    {
                        vFont = GetFont(Text3DSetting.FontName);
                    }
                    else
                    {
                        //Text3D特化字体包含的字符
                        if ((_specificCharacterFontInfo != null) && _specificCharacterFontInfo.HasCharacter(character))
                        {
                            vFont = _specificCharacterFontInfo;
                        }
                        else
                        {
                            vFont = GetFont(Text3DSetting.FontName);
                        }
                    }
                }
            }

            return vFont;
        }

        [Obsolete("Please use GetGenerateFont replace.")]
        public static SharpFontInfo GetCanGenerateFont(char character, string fontFamilyName)
        {
            return GetGenerateFont(character, fontFamilyName);
        }

        /// <summary>
        /// 文字在不同的语言下，应该选择不同的字体进行显示
        /// </summary>
        /// <param name="languageIds">语言id</param>
        public static void RefreshFontDisplayFamily(List<int> languageIds)
        {
            // Does nothing unless fonts are loaded and at least one language id is given. Earlier
            // entries in languageIds take priority.
            if (_fontInfo != null && languageIds != null && languageIds.Count > 0)
            {
                bool defaultFontIsfind = false;
                bool curFontIsfind = false;

                List<SortByChinese> vSortByChinese = new List<SortByChinese>(_fontInfo.Count);
                Dictionary<string, SharpFontInfo> tempAllFontInfo = new Dictionary<string, SharpFontInfo>();
                foreach (var vKvPair in _fontInfo)
                {
                    if (vKvPair.Value.allFullName != null)
                    {
                        //检测是否包含
                        if (!defaultFontIsfind && vKvPair.Value.allFullName.ContainsValue(Text3DSetting.FontName))
                        {
                            for (var i = 0; i < languageIds.Count; i++)
                            {
                                if (vKvPair.Value.allFullName.ContainsKey(languageIds[i]))
                                {
                                    Text3DSetting.FontName = vKvPair.Value.allFullName[languageIds[i]];
                                    defaultFontIsfind = true;
                                    break;
                                }
                            }
                            if (defaultFontIsfind == false)
                                if (vKvPair.Value.allFullName.ContainsKey(1033))
                                    Text3DSetting.FontName = vKvPair.Value.allFullName[1033];

                            defaultFontIsfind = true;
                        }

                        // The same switch for the current text's font family, applied once to the
                        // first font that contains it.
                        if (!curFontIsfind && vKvPair.Value.allFullName.ContainsValue(CurrentTextSetting.FontFamilyName))
                        {
                            for (var i = 0; i < languageIds.Count; i++)
                            {
                                if (vKvPair.Value.allFullName.ContainsKey(languageIds[i]))
                                {
                                    CurrentTextSetting.FontFamilyName = vKvPair.Value.allFullName[languageIds[i]];
                                    curFontIsfind = true;
                                    break;
                                }
                            }
                            if (curFontIsfind == false)
                                if (vKvPair.Value.allFullName.ContainsKey(1033))
                                    CurrentTextSetting.FontFamilyName = vKvPair.Value.allFullName[1033];

                            curFontIsfind = true;
                        }

                        // Every font's displayName is set to its name in the first matching
                        // language, else the 1033 entry, else familyName. The new dictionary is
                        // keyed by that name, so two fonts with the same display name keep only
                        // the later one. Fonts with no allFullName are left out of the rebuilt
                        // dictionary.
                        bool isFind = false;
                        for (var i = 0; i < languageIds.Count; i++)
                        {
                            if (vKvPair.Value.allFullName.ContainsKey(languageIds[i]))
                            {
                                vKvPair.Value.displayName = vKvPair.Value.allFullName[languageIds[i]];
                                tempAllFontInfo[vKvPair.Value.displayName] = vKvPair.Value;
                                isFind = true;
                                SortByChinese tempSort = new SortByChinese();
                                tempSort.Name = vKvPair.Value.displayName;
                                vSortByChinese.Add(tempSort);
                                break;
                            }
                        }
                        if (!isFind)
                        {
                            string letDisplayName;
                            if (vKvPair.Value.allFullName.ContainsKey(1033))
                            {
                                letDisplayName = vKvPair.Value.allFullName[1033];
                            }
                            else
                            {
                                letDisplayName = vKvPair.Value.familyName;
                            }
                            vKvPair.Value.displayName = letDisplayName;
                            tempAllFontInfo[letDisplayName] = vKvPair.Value;
                            SortByChinese tempSort = new SortByChinese();
                            tempSort.Name = letDisplayName;
                            vSortByChinese.Add(tempSort);
                        }
                    }
                }

                // The rebuilt dictionary replaces _fontInfo, ordered by LoadFont.SortFontByName
                // using the collected names.
                _fontInfo = LoadFont.SortFontByName(tempAllFontInfo, vSortByChinese);
            }
        }

        public static string ConvertToCurrentLanaguageFontName(string fontName)
        {
            // Needs _fontInfo to be populated by Initialize, since the dictionary is read here
            // without a null check.
            if (_fontInfo.ContainsKey(fontName))
            {
                return fontName;
            }
            else
            {
                // A name is returned unchanged when it is already a key. Otherwise the cached
                // font's display name is used, then the display name of any font listing it among
                // its names, and as a last resort the input itself.
                if (OSGetFontList.ContainsKey(fontName) && OSGetFontList[fontName] != null)
                {
                    return OSGetFontList[fontName].displayName;
                }
                else
                {
                    foreach (var s in _fontInfo)
                    {
                        if (s.Value.allFullName.ContainsValue(fontName))
                            return s.Value.displayName;
                    }
                    return fontName;
                }
            }
        }

        [Obsolete("Please use IsRoateInVertical replace.")]
        public static bool IsInAscii(char c)
        {
            // Forwards to IsRoateInVertical, so the result follows that method's range test, not
            // ASCII.
            return IsRoateInVertical(c);
        }

        /// <summary>
        /// 在竖版中需要旋转90度的字符
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        public static bool IsRoateInVertical(char c)
        {
            // True for any code from 0 to 9620 except newline, or for a character in
            // RotateInVertical.
            return (c >= 0 && c <= 9620 && c != '\n') || RotateInVertical.Count(x => x == c) > 0;
        }

        /// <summary>
        /// 行信息是否需要转90度
        /// </summary>
        /// <param name="w"></param>
        /// <returns></returns>
        public static bool IsRoateInVertical(WordInfo w)
        {
            if (w == null)
            {
                return false;
            }
            // A null word is never rotated; otherwise its own clockwise flag or its generated
            // character decides.
            return w.isClockwise90 || IsRoateInVertical(w.generateCharacter);
        }

        /// <summary>
        /// 是否是英文
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        public static bool IsEnglishWord(char c)
        {
            // Codes below 256, plus '√', count as word characters, except space, hyphen, newline
            // and tab.
            return (c < 256 || c == '√') &&
                   c != ' ' &&
                   c != '-' &&
                   c != '\n' &&
                   c != '\t';
        }

        /// <summary>
        /// 一次性标点是否在范围中
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        public static bool IsOverflowOnce(char c)
        {
            // Reads the current setting on every call, so later changes to PostPunctuation take
            // effect at once.
            return Text3DSetting.PostPunctuation.Contains(c);
        }

        /// <summary>
        /// 顿号或逗号在下一个字符是末尾标点
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        public static bool IsPhraseAdsorbent(char c)
        {
            // Linear scan comparing the character's numeric code against each entry.
            for (var i = 0; i < PhraseAdsorbentCharCode.Length; i++)
            {
                if (c == PhraseAdsorbentCharCode[i])
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 是否是中文
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        public static bool IsChinese(char c)
        {
            // Inclusive range check on the character code.
            return c >= 0x4E00 && c <= 0x9FBB;
        }

        /// <summary>
        /// Asks the text info for the word under the mouse and returns that word's hyperlink data,
        /// or null when there is no object, no info or no word.
        /// </summary>
        private static IHyperlinkData GetHyperlink(GameObject g)
        {
            if (g != null)
            {
                TextObjectInfo vInfo = g.GetComponentInChildren<TextObjectInfo>();
                if (vInfo != null)
                {
                    TextObjectInfo.FindWordInfo findData = vInfo.GetMouseWord(g.transform, false);
                    if (findData.wordInfo != null)
                    {
                        return findData.wordInfo.hyperlinkInfo.hyperlinkData;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// A background alpha above 0 creates BackColorRoot under TextRoot, or updates the existing
        /// one, and then repositions it. An alpha of 0 destroys any existing background. The object
        /// must carry a TextObjectInfo, because info is read without a null check.
        /// </summary>
        private static void UpdateBackgroundColor(GameObject goParent)
        {
            if (goParent == null)
            {
                return;
            }
            TextObjectInfo info = goParent.GetComponent<TextObjectInfo>();
            Transform backgroudTran = goParent.transform.Find(string.Format("{0}/{1}", "TextRoot", "BackColorRoot"));

            if (info.backColor.a > 0)
            {
                if (backgroudTran == null)
                {
                    GameObject backRoot = ConvexPolygonPlaneMesh.CreateMesh(info.GetTextBGVertex(), ObjectPool<Material>.Get(StringDefine.BG_MAT), info.backColor, true, 2900);
                    backRoot.name = "BackColorRoot";
                    backgroudTran = backRoot.transform;
                    backgroudTran.SetParent(goParent.transform.Find("TextRoot"), false);
                }
                else
                {
                    ConvexPolygonPlaneMesh.UpdateMesh(backgroudTran.gameObject, info.GetTextBGVertex(), info.backColor, true, null, 3000);
                }
                UpdateBackgroundColorPosition(info, backgroudTran);
            }
            else
            {
                if (backgroudTran != null)
                {
                    GameObject.Destroy(backgroudTran.gameObject);
                }
            }
        }

        private static void UpdateBackgroundColorPosition(TextObjectInfo textInfo, Transform backGroundTran)
        {
            if (backGroundTran == null)
            {
                return;
            }
            Transform ltran = textInfo.transform;

            float zOffset = Text3DSetting.BackgroundColorZOffset;

            // Places the background at the text's world position, pushed along its forward axis by
            // the configured offset times the z scale. For example, an offset of 0.01 with lossy z
            // 2 gives 0.02. It then subtracts the anchor offset in local space and copies the
            // rotation.
            backGroundTran.position = ltran.position + ltran.forward * zOffset * ltran.lossyScale.z;
            backGroundTran.localPosition -= GenerateHightlightMesh.GetOffsetByTextAnchor(textInfo);
            backGroundTran.rotation = ltran.rotation;
        }

        /// <summary>
        /// Coalesces requests: while one unload is pending, further calls do nothing.
        /// </summary>
        internal static void UnloadUnusedAssets()
        {
            if (_task == null)
            {
                _task = ND3DPPTCommon.Task.CreateTask(DealyUnloadUnusedAssets(), true);
            }
        }

        /// <summary>
        /// Waits for the end of the frame before unloading, then clears _task so the next request
        /// can schedule a new unload.
        /// </summary>
        private static System.Collections.IEnumerator DealyUnloadUnusedAssets()
        {
            yield return new WaitForEndOfFrame();
            Resources.UnloadUnusedAssets();
            _task = null;
        }

        /// <summary>
        /// 处理字间距，小于0左移，大于0右移，意义完全不同。小于1为百分比值，大于1为px值
        /// </summary>
        /// <param name="characterSpacing">字间距值</param>
        /// <param name="spaceAdd">额外新增的水平位移大小</param>
        /// <param name="spacePercent">百分比位移大小</param>
        [Obsolete("Please don't use this.")]
        internal static void ParseCharacterSpacing(float characterSpacing, out float spaceAdd, out float spacePercent)
        {
            // Values up to 1 are a fraction and the excess over 1 is an extra shift. For example,
            // 0.5 gives fraction 0.5 and add 0, 3 gives fraction 1 and add 2, and -3 gives
            // fraction 1 and add -2. An input of 0 gives fraction 0 and add 0.
            if (characterSpacing > 0)
            {
                spacePercent = characterSpacing < 1 ? characterSpacing : 1;
                spaceAdd = characterSpacing > 1 ? characterSpacing - 1 : 0;
            }
            else
            {
                spacePercent = characterSpacing > -1 ? -characterSpacing : 1;
                spaceAdd = characterSpacing < -1 ? characterSpacing + 1 : 0;
            }
        }

        /// <summary>
        /// 处理增加或者减少字号
        /// </summary>
        /// <param name="size">原字号</param>
        /// <param name="isAddSize">true 代表增加 false 代表减少</param>
        /// <returns></returns>
        public static float AddOrReduceSize(float size, bool isAddSize)
        {
            // Sizes of 96 or more are first scaled by 1.2, rounded and capped at 1200, so 100
            // becomes 120. The result then still goes through the step below.
            if (isAddSize)
            {
                if (size >= 96f)
                {
                    size = (float)Mathf.RoundToInt(size * 1.2f);
                    if (size > 1200)
                    {
                        size = 1200;
                    }
                }
                // Below 4.5 the size rises by 1 but stops at 4.5, so 3 becomes 4 and 4 becomes
                // 4.5. At 4.5 or above it moves to the next FontSizeEnum size, and the last enum
                // value is left unchanged.
                if (size < 4.5f)
                {
                    size += 1f;
                    if (size > 4.5f)
                    {
                        size = 4.5f;
                    }
                }
                else
                {
                    FontSizeEnum fontName = FontSizeTrans.GetFontSize(size);
                    int nextSizeEnum = (int)fontName + 1;
                    string[] names = Enum.GetNames(typeof(FontSizeEnum));
                    if (nextSizeEnum < names.Length)
                    {
                        size = FontSizeTrans.ConvertSizeToPT((FontSizeEnum)nextSizeEnum);
                    }
                }
            }
            else
            {
                // Above 96 the size is divided by 1.2, rounded and kept at 96 or more. For
                // example, 120 becomes 100, and 100 becomes 83, which is raised to 96.
                if (size > 96f)
                {
                    size = (float)Mathf.RoundToInt(size / 1.2f);
                    if (size < 96f)
                    {
                        size = 96f;
                    }
                }
                else if (size <= 4.5f)
                {
                    // At 4.5 or less the size drops by 1 but not below 1, so 1.5 becomes 1.
                    size -= 1f;
                    if (size < 1f)
                    {
                        size = 1f;
                    }
                }
                else
                {
                    // Between 4.5 and 96 the size moves to the previous FontSizeEnum size, and the
                    // first enum value is left unchanged.
                    FontSizeEnum fontName2 = FontSizeTrans.GetFontSize(size);
                    int lastSizeEnum = (int)fontName2 - 1;
                    if (lastSizeEnum >= 0)
                    {
                        size = FontSizeTrans.ConvertSizeToPT((FontSizeEnum)lastSizeEnum);
                    }
                }
            }
            return size;
        }

        /// <summary>
        /// Holds one word's underline or strikethrough mesh together with its size, depth, lowest y
        /// and the word it belongs to.
        /// </summary>
        public struct UnderStrikelineWordInfo
        {
            public Mesh mesh;
            public float width;
            public float height;
            public float depth;
            public float minY;
            public WordInfo wordInfo;
            public WordInfo maxLineWordInfo;//该行中最大字符信息
        }
    }
}
