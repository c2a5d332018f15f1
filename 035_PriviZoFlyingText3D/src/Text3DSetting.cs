/*
 * Keeps process-wide settings for the 3D text system in one lazily created instance, which is read
 * and written only through static properties. Most properties pass values straight through. The
 * material and camera getters fill their field on first read, from the object pool or from
 * Camera.main. InitTextSetting is a coroutine that loads an asset bundle and registers its
 * materials, shader and textures in ObjectPool under StringDefine keys. It then parses the
 * word-art and emoji configs, unloads the bundle and reports the outcome through onInitComplete,
 * so the material getters depend on it having run first.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using ND3DPPTCommon;

namespace PriviZo.FlyingText3D
{
	/// <summary>
	/// Every static property reads and writes the shared object returned by Instance, so a
	/// separately constructed Text3DSetting is never seen by them.
	/// </summary>
	[Serializable]
	public class Text3DSetting
	{
		/// <summary>
		/// Receives false from each early exit of InitTextSetting and true when it reaches the end.
		/// </summary>
		public delegate void Callback(bool success);

		public delegate string ConvertPathDelegate(string path);

		internal const int DataVersion = 1;

		private string m_fontName = "Microsoft YaHei";

		private float m_fontSize = 1f;

		private Color m_fontColor = Color.black;

		private float m_depth = 0.1f;

		private int m_resolution = 3;

		private bool m_separateEdge = false;

		private Material m_fontMaterial = null;

		private Material m_edgeMaterial = null;

		private Material m_richEffectMaterial = null;

		private TextDirection m_textDirection = TextDirection.Horizontal;

		private float m_characterSpacing = 0f;

		private float m_lineSpacing = 1f;

		private float m_textWidth = 10f;

		/// <summary>
		/// The default of 0 means no height limit under the TextHeight rule, while the width
		/// default of 10 does limit horizontal layout.
		/// </summary>
		private float m_textHeight = 0f;

		private float m_paddingWidth = 0.1f;

		/// <summary>
		/// Backing field for PaddingHeight.
		/// </summary>
		private float m_paddinHeight = 0.1f;

		private Justify m_justify = Justify.Left;

		private TextAdaption m_textAdaption = TextAdaption.AdaptionByWord;

		private TextAnchor m_textAnchor = TextAnchor.MiddleCenter;

		private ZAnchor m_zAnchor = ZAnchor.Middle;

		private VerticalAlign m_verticalAlign = VerticalAlign.Upper;

		private bool m_hasBackColor = false;

		/// <summary>
		/// Fully transparent by default, and HasBackColor starts false as well.
		/// </summary>
		private Color m_backColor = new Color(0f, 0f, 0f, 0f);

		private Color m_outlineColor = Color.black;

		private float m_outlineWidth = 0.02f;

		private WordArtType m_wordArtType = WordArtType.None;

		private WordArtGlyphType m_wordArtGlyphType = WordArtGlyphType.None;

		private WordArtGlyphJson m_wordArtStyleJson = null;

		private float m_wordArtDepth = 0.07f;

		private float m_wordArtTextureScale = 1f;

		private float m_wordArtModelPaddingScale = 1f;

		private string m_textTag = "Untagged";

		private float m_shadowZOffset = 0.1f;

		private float m_hightlightZOffset = 0.01f;

		private float m_backgroundColorZOffset = 0.02f;

		private string m_uiLayerName = "UI";

		private string m_textLayerName = "Default";

		private bool m_canSetTagAndLayer = true;

		private bool m_useText3DCursor = true;

		/// <summary>
		/// 设置文本转换3D路径，以兼容反斜杠和斜杠。
		/// </summary>
		private ConvertPathDelegate m_convertPath = null;

		/// <summary>
		/// 是否分割单词。
		/// 启用分割单词，中英文混输时，宽度不足时，会把英文分割为字母。
		/// 不启用分割单词，中英文混输时，宽度不足时，会把英文单词一起输出。
		/// </summary>
		private bool m_splitWord = false;

		/// <summary>
		/// 标点符号。
		/// </summary>
		private char[] m_postPunctuation = new char[] { '!', ')', ',', '.', ':', ';', '?', ']', '}', '、', '。', '—', 'ˇ', '¨', '〃', '々', '～', '‖', '…', '’', '”', '〕', '〉', '》', '」', '』', '〗', '】', '∶', '！', '＂', '＇', '）', '，', '．', '：', '；', '？', '］', '｀', '｜', '｝', '·' };

		/// <summary>
		/// The characters '．' and '·' also appear in the post-punctuation list, so each counts as
		/// both kinds.
		/// </summary>
		private char[] m_prefixPunctuation = new char[] { '(', '[', '{', '‘', '“', '〔', '〈', '《', '「', '『', '〖', '【', '（', '［', '｛', '．', '·' };

		/// <summary>
		/// This list and the next are replaced as whole arrays through their properties; a null
		/// assignment leaves the current list in place.
		/// </summary>
		private char[] m_notAtEndOfLine = new char[] { '“', '（', '《' };

		private char[] m_notAtHeadOfLine = new char[] { '。', '，', '、', '；', '：', '？', '！', '”', '）', '》', '－', '-', '～', '·', '/' };

		/// <summary>
		/// Invoked only through OnInitComplete, with the result of InitTextSetting.
		/// </summary>
		private Callback m_onInitComplete;

		/// <summary>
		/// Static rather than per instance, and written by InitTextSetting. GetEmojiTexture reuses
		/// it both as the file path to load and as the ObjectPool key for the reopened bundle.
		/// </summary>
		internal static string assetBundlePath = string.Empty;

		/// <summary>
		/// Cached by TextCamera; a null value makes the next read fall back to Camera.main.
		/// </summary>
		private Camera m_textCamera;

		public static string FontName
		{
			get
			{
				return Instance.m_fontName;
			}
			set
			{
				Instance.m_fontName = value;
			}
		}

		public static float FontSize
		{
			get
			{
				return Instance.m_fontSize;
			}
			set
			{
				Instance.m_fontSize = value;
			}
		}

		public static Color FontColor
		{
			get
			{
				return Instance.m_fontColor;
			}
			set
			{
				Instance.m_fontColor = value;
			}
		}

		public static float Depth
		{
			get
			{
				return Instance.m_depth;
			}
			set
			{
				Instance.m_depth = value;
			}
		}

		public static int Resolution
		{
			get
			{
				return Instance.m_resolution;
			}
			set
			{
				Instance.m_resolution = value;
			}
		}

		/// <summary>
		/// 设置字体材质
		/// </summary>
		[Obsolete("Please use SeparateEdge replace.")]
		public static bool UseEdgeMaterial
		{
			get
			{
				return Instance.m_separateEdge;
			}
			set
			{
				Instance.m_separateEdge = value;
			}
		}

		public static bool SeparateEdge
		{
			get
			{
				return Instance.m_separateEdge;
			}
			set
			{
				Instance.m_separateEdge = value;
			}
		}

		public static Material FontMaterial
		{
			get
			{
				// While the field is null, each read asks the pool again for the material
				// InitTextSetting registered under the same key. After the first non-null result,
				// the cached value is returned without touching the pool.
				if (Instance.m_fontMaterial == null)
				{
					Instance.m_fontMaterial = ObjectPool<Material>.Get(StringDefine.TEXT_3D_MAINT, null);
				}
				return Instance.m_fontMaterial;
			}
			set
			{
				Instance.m_fontMaterial = value;
			}
		}

		public static Material EdgeMaterial
		{
			get
			{
				// Same lazy pool lookup as FontMaterial, keyed by the edge material name.
				if (Instance.m_edgeMaterial == null)
				{
					Instance.m_edgeMaterial = ObjectPool<Material>.Get(StringDefine.EDGE_MAT, null);
				}
				return Instance.m_edgeMaterial;
			}
			set
			{
				Instance.m_edgeMaterial = value;
			}
		}

		public static Material RichEffectMaterial
		{
			get
			{
				// Same lazy pool lookup, keyed by the rich-effect material name.
				if (Instance.m_richEffectMaterial == null)
				{
					Instance.m_richEffectMaterial = ObjectPool<Material>.Get(StringDefine.RICH_EFFECT_MAT, null);
				}
				return Instance.m_richEffectMaterial;
			}
			set
			{
				Instance.m_richEffectMaterial = value;
			}
		}

		/// <summary>
		/// 设置/获取文本方向
		/// </summary>
		[Obsolete("Please use TextDirection replace.")]
		public static bool VerticalLayout
		{
			get
			{
				// Reads as false for every direction other than Vertical.
				return Instance.m_textDirection == TextDirection.Vertical;
			}
			set
			{
				// Writing false sets Horizontal, whatever direction was stored before.
				Instance.m_textDirection = (value ? TextDirection.Vertical : TextDirection.Horizontal);
			}
		}

		public static TextDirection TextDirection
		{
			get
			{
				return Instance.m_textDirection;
			}
			set
			{
				Instance.m_textDirection = value;
			}
		}

		/// <summary>
		/// 字间距倍数
		/// </summary>
		public static float CharacterSpacing
		{
			get
			{
				return Instance.m_characterSpacing;
			}
			set
			{
				Instance.m_characterSpacing = value;
			}
		}

		/// <summary>
		/// 行间距倍数
		/// </summary>
		public static float LineSpacing
		{
			get
			{
				return Instance.m_lineSpacing;
			}
			set
			{
				Instance.m_lineSpacing = value;
			}
		}

		/// <summary>
		/// 文本显示区域的宽度,水平方向排版时设置，值小于等于0 代表没有显示区域限制。
		/// </summary>
		public static float TextWidth
		{
			get
			{
				return Instance.m_textWidth;
			}
			set
			{
				Instance.m_textWidth = value;
			}
		}

		/// <summary>
		/// 文本显示区域的高度,垂直方向排版时设置，值小于等于0 代表没有显示区域限制。
		/// </summary>
		public static float TextHeight
		{
			get
			{
				return Instance.m_textHeight;
			}
			set
			{
				Instance.m_textHeight = value;
			}
		}

		public static float PaddingWidth
		{
			get
			{
				return Instance.m_paddingWidth;
			}
			set
			{
				Instance.m_paddingWidth = value;
			}
		}

		public static float PaddingHeight
		{
			get
			{
				return Instance.m_paddinHeight;
			}
			set
			{
				Instance.m_paddinHeight = value;
			}
		}

		/// <summary>
		/// 文本对齐方式
		/// </summary>
		public static Justify Justify
		{
			get
			{
				return Instance.m_justify;
			}
			set
			{
				Instance.m_justify = value;
			}
		}

		public static TextAdaption TextAdaption
		{
			get
			{
				return Instance.m_textAdaption;
			}
			set
			{
				Instance.m_textAdaption = value;
			}
		}

		/// <summary>
		/// 文本锚点
		/// </summary>
		public static TextAnchor TextAnchor
		{
			get
			{
				return Instance.m_textAnchor;
			}
			set
			{
				Instance.m_textAnchor = value;
			}
		}

		public static ZAnchor ZAnchor
		{
			get
			{
				return Instance.m_zAnchor;
			}
			set
			{
				Instance.m_zAnchor = value;
			}
		}

		/// <summary>
		/// 排版时，设置文本区域的垂直对齐方式。距离上对齐或下对齐 
		/// </summary>
		public static VerticalAlign VerticalAlign
		{
			get
			{
				return Instance.m_verticalAlign;
			}
			set
			{
				Instance.m_verticalAlign = value;
			}
		}

		/// <summary>
		/// 是否有背景颜色
		/// </summary>
		public static bool HasBackColor
		{
			get
			{
				return Instance.m_hasBackColor;
			}
			set
			{
				Instance.m_hasBackColor = value;
			}
		}

		/// <summary>
		/// 背景颜色
		/// </summary>
		public static Color BackColor
		{
			get
			{
				return Instance.m_backColor;
			}
			set
			{
				Instance.m_backColor = value;
			}
		}

		/// <summary>
		/// 高亮颜色
		/// </summary>
		public static Color OutlineColor
		{
			get
			{
				return Instance.m_outlineColor;
			}
			set
			{
				Instance.m_outlineColor = value;
			}
		}

		/// <summary>
		/// 高亮宽度
		/// </summary>
		public static float OutlineWidth
		{
			get
			{
				return Instance.m_outlineWidth;
			}
			set
			{
				Instance.m_outlineWidth = value;
			}
		}

		public static WordArtType WordArtType
		{
			get
			{
				return Instance.m_wordArtType;
			}
			set
			{
				Instance.m_wordArtType = value;
			}
		}

		public static WordArtGlyphType WordArtGlyphType
		{
			get
			{
				return Instance.m_wordArtGlyphType;
			}
			set
			{
				Instance.m_wordArtGlyphType = value;
			}
		}

		public static float WordArtDepth
		{
			get
			{
				return Instance.m_wordArtDepth;
			}
			set
			{
				Instance.m_wordArtDepth = value;
			}
		}

		public static float WordArtTextureScale
		{
			get
			{
				return Instance.m_wordArtTextureScale;
			}
			set
			{
				// An exact 0 is stored as 1, so this scale cannot be zeroed. Negative values and
				// small nonzero values such as 0.001 are stored unchanged.
				if (value == 0f)
				{
					Instance.m_wordArtTextureScale = 1f;
				}
				else
				{
					Instance.m_wordArtTextureScale = value;
				}
			}
		}

		public static float WordArtModelPaddingScale
		{
			get
			{
				return Instance.m_wordArtModelPaddingScale;
			}
			set
			{
				Instance.m_wordArtModelPaddingScale = value;
			}
		}

		public static string TextTag
		{
			get
			{
				return Instance.m_textTag;
			}
			set
			{
				Instance.m_textTag = value;
			}
		}

		/// <summary>
		/// 阴影Z轴偏移。
		/// </summary>
		public static float ShadowZOffset
		{
			get
			{
				return Instance.m_shadowZOffset;
			}
			set
			{
				Instance.m_shadowZOffset = value;
			}
		}

		/// <summary>
		/// 亮边文字Z轴偏移。
		/// </summary>
		public static float HightlightZOffset
		{
			get
			{
				return Instance.m_hightlightZOffset;
			}
			set
			{
				Instance.m_hightlightZOffset = value;
			}
		}

		/// <summary>
		/// 背景色Z轴偏移。
		/// </summary>
		public static float BackgroundColorZOffset
		{
			get
			{
				return Instance.m_backgroundColorZOffset;
			}
			set
			{
				Instance.m_backgroundColorZOffset = value;
			}
		}

		public static string UILayerName
		{
			get
			{
				return Instance.m_uiLayerName;
			}
			set
			{
				Instance.m_uiLayerName = value;
			}
		}

		public static string TextLayerName
		{
			get
			{
				return Instance.m_textLayerName;
			}
			set
			{
				Instance.m_textLayerName = value;
			}
		}

		/// <summary>
		/// 不同目录或工程下的Tag与Layer必须一致，这个属性为是否在设置插件内的Tag和Layer。默认true，在编辑器下设置Tag和Layer。
		/// 如果当前Tag与Layer与设置插件内的Tag和Layer一致则不设置。如果当前Tag或Layer没有则自动添加。
		/// </summary>
		public static bool CanSetTagAndLayer
		{
			get
			{
				return Instance.m_canSetTagAndLayer;
			}
			set
			{
				Instance.m_canSetTagAndLayer = value;
			}
		}

		public static bool UseText3DCursor
		{
			get
			{
				return Instance.m_useText3DCursor;
			}
			set
			{
				Instance.m_useText3DCursor = value;
			}
		}

		public static WordArtGlyphJson WordArtStyleJson
		{
			get
			{
				return Instance.m_wordArtStyleJson;
			}
			set
			{
				Instance.m_wordArtStyleJson = value;
			}
		}

		/// <summary>
		/// 转换路径委托。
		/// </summary>
		public static ConvertPathDelegate ConvertPath
		{
			get
			{
				return Instance.m_convertPath;
			}
			set
			{
				Instance.m_convertPath = value;
			}
		}

		/// <summary>
		/// 是否分割单词
		/// </summary>
		public static bool SplitWord
		{
			get
			{
				return Instance.m_splitWord;
			}
			set
			{
				Instance.m_splitWord = value;
			}
		}

		/// <summary>
		/// 兼容之前版本否分割单词 已弃用
		/// </summary>
		[Obsolete("Please use SplitWord replace.")]
		public static bool splitWord
		{
			get
			{
				// Forwards both ways to SplitWord, so the two names always share one value.
				return SplitWord;
			}
			set
			{
				SplitWord = value;
			}
		}

		public static char[] PostPunctuation
		{
			get
			{
				// Returns the stored array itself, so editing its elements changes the setting for
				// all later layout.
				return Instance.m_postPunctuation;
			}
			set
			{
				// A null assignment is ignored and the previous list is kept; an empty array is
				// accepted and clears the list.
				if (value != null)
				{
					Instance.m_postPunctuation = value;
				}
			}
		}

		public static char[] PrefixPunctuation
		{
			get
			{
				return Instance.m_prefixPunctuation;
			}
			set
			{
				if (value != null)
				{
					Instance.m_prefixPunctuation = value;
				}
			}
		}

		public static char[] NotAtEndOfLine
		{
			get
			{
				return Instance.m_notAtEndOfLine;
			}
			set
			{
				if (value != null)
				{
					Instance.m_notAtEndOfLine = value;
				}
			}
		}

		public static char[] NotAtHeadOfLine
		{
			get
			{
				return Instance.m_notAtHeadOfLine;
			}
			set
			{
				if (value != null)
				{
					Instance.m_notAtHeadOfLine = value;
				}
			}
		}

		/// <summary>
		/// 是否完成初始化。
		/// </summary>
		public static Callback onInitComplete
		{
			get
			{
				return Instance.m_onInitComplete;
			}
			set
			{
				Instance.m_onInitComplete = value;
			}
		}

		/// <summary>
		/// 摄像机
		/// </summary>
		public static Camera TextCamera
		{
			get
			{
				// If Camera.main is also null, the field stays null and the next read tries again.
				// Once a camera is cached, it is kept even if the main camera changes later.
				if (Instance.m_textCamera == null)
				{
					Instance.m_textCamera = Camera.main;
				}
				return Instance.m_textCamera;
			}
			set
			{
				Instance.m_textCamera = value;
			}
		}

		private bool _receiveShadows = false;

		public static bool ReceiveShadows
		{
			get
			{
				return Instance._receiveShadows;
			}
			set
			{
				Instance._receiveShadows = value;
			}
		}

		private bool _inputAutoAdjustBorder = true;

		/// <summary>
		/// 输入时，文本边框默认是否自动适应
		/// </summary>
		public static bool InputAutoAdjustBorder
		{
			get
			{
				return Instance._inputAutoAdjustBorder;
			}
			set
			{
				Instance._inputAutoAdjustBorder = value;
			}
		}

		private float _tabWidth = 71.99884f;
		public static float TabWidth
		{
			get
			{
				return Instance._tabWidth;
			}
			set
			{
				Instance._tabWidth = value;
			}
		}

		private bool _text2D = false;

		public static bool Text2D
		{
			get
			{
				return Instance._text2D;
			}
			set
			{
				Instance._text2D = value;
			}
		}

		private static Text3DSetting m_instance;

		private static Text3DSetting Instance
		{
			get
			{
				// Created on first access of any static property. Until then, every field holds
				// the initializer values declared above.
				if (m_instance == null)
				{
					m_instance = new Text3DSetting();
				}
				return m_instance;
			}
		}

		/// <summary>
		///  加载文字素材
		/// </summary>
		/// <param name="textAssetBundlePath"></param>
		/// <returns></returns>
		[Obsolete("Please use InitTextSetting(string textAssetBundlePath) replace.")]
		public static Coroutine Init(string textAssetBundlePath)
		{
			// Wraps InitTextSetting in the Task helper and returns its Coroutine, so callers can
			// yield on it as before.
			var task = Task.CreateTask(InitTextSetting(textAssetBundlePath), true);
			return task.Coroutine;
		}

		/// <summary>
		/// Must finish successfully before the material getters can find their pooled assets. Each
		/// failure path calls OnInitComplete(false) and stops. Reaching the end calls
		/// OnInitComplete(true), even if some assets or configs were missing.
		/// </summary>
		public static IEnumerator InitTextSetting(string textAssetBundlePath)
		{
			// An empty or null path fails at once, before any platform check.
			if (string.IsNullOrEmpty(textAssetBundlePath))
			{
				Log.LogError("Text asset bundle path is null.");
				OnInitComplete(false);
				yield break;
			}
			Log.LogInfo("Text assetBundle Path: " + textAssetBundlePath);
			AssetBundle bundle = null;
			if (Application.platform == RuntimePlatform.WindowsPlayer ||
				Application.platform == RuntimePlatform.WindowsEditor ||
				Application.platform == RuntimePlatform.IPhonePlayer)
			{
				if (textAssetBundlePath.StartsWith("file://"))
				{
					textAssetBundlePath = textAssetBundlePath.Replace("file://", "");
				}
				if (File.Exists(textAssetBundlePath))
				{
					bundle = AssetBundle.LoadFromFile(textAssetBundlePath);
				}
				else
				{
					// The path recorded in assetBundlePath is not updated on this exit.
					Log.LogError("Not find text asset bundle path." + textAssetBundlePath);
					OnInitComplete(false);
					yield break;
				}
			}
			else
			{
				// On a WWW error the message is logged and bundle stays null, so the null check
				// below reports the failure.
				WWW www = new WWW(textAssetBundlePath);
				yield return www;
				if (string.IsNullOrEmpty(www.error))
				{
					bundle = www.assetBundle;
				}
				else
				{
					Log.LogError(www.error);
				}
			}
			// Recorded before the null check, so a failed WWW load still leaves its URL here for
			// GetEmojiTexture.
			assetBundlePath = textAssetBundlePath;
			if (bundle == null)
			{
				Log.LogError("Asset bundle is null.");
				OnInitComplete(false);
				yield break;
			}

			// Each asset is registered under the same StringDefine name it is loaded by. The
			// FontMaterial, EdgeMaterial and RichEffectMaterial getters look materials up by those
			// keys.
			ObjectPool<Material>.Add(StringDefine.TEXT_3D_MAINT, bundle.LoadAsset<Material>(StringDefine.TEXT_3D_MAINT));
			ObjectPool<Material>.Add(StringDefine.EDGE_MAT, bundle.LoadAsset<Material>(StringDefine.EDGE_MAT));
			// The coroutine pauses until the end of the frame between the first two materials and
			// the rest, so the remaining loads run after that frame has rendered.
			yield return new WaitForEndOfFrame();
			ObjectPool<Material>.Add(StringDefine.RICH_EFFECT_MAT, bundle.LoadAsset<Material>(StringDefine.RICH_EFFECT_MAT));

			ObjectPool<Material>.Add(StringDefine.HIGHTLIGHT_MAT, bundle.LoadAsset<Material>(StringDefine.HIGHTLIGHT_MAT));
			ObjectPool<Material>.Add(StringDefine.BG_MAT, bundle.LoadAsset<Material>(StringDefine.BG_MAT));
			ObjectPool<Material>.Add(StringDefine.WORD_ART_MAT, bundle.LoadAsset<Material>(StringDefine.WORD_ART_MAT));
			ObjectPool<Material>.Add(StringDefine.CARET_MAT, bundle.LoadAsset<Material>(StringDefine.CARET_MAT));
			ObjectPool<Material>.Add(StringDefine.TEXTURE_MAT, bundle.LoadAsset<Material>(StringDefine.TEXTURE_MAT));
			ObjectPool<Material>.Add(StringDefine.ART_MAGMA_MAT, bundle.LoadAsset<Material>(StringDefine.ART_MAGMA_MAT));

			ObjectPool<Material>.Add(StringDefine.ART2_NEON_MAIN_MAT, bundle.LoadAsset<Material>(StringDefine.ART2_NEON_MAIN_MAT));
			ObjectPool<Material>.Add(StringDefine.ART2_NEON_EDGE_MAT, bundle.LoadAsset<Material>(StringDefine.ART2_NEON_EDGE_MAT));

			ObjectPool<Material>.Add(StringDefine.ART_CRYSTAL_MAIN_MAT, bundle.LoadAsset<Material>(StringDefine.ART_CRYSTAL_MAIN_MAT));
			ObjectPool<Material>.Add(StringDefine.ART_CRYSTAL_CAMERA_MAT, bundle.LoadAsset<Material>(StringDefine.ART_CRYSTAL_CAMERA_MAT));
			// The only asset here pooled as a Shader rather than a Material or texture.
			ObjectPool<Shader>.Add(StringDefine.ART_CRYSTAL_CAMERA_SHADER, bundle.LoadAsset<Shader>(StringDefine.ART_CRYSTAL_CAMERA_SHADER));
			ObjectPool<Material>.Add(StringDefine.ART_SIMPLE_TANGENT_EDGE_MAT, bundle.LoadAsset<Material>(StringDefine.ART_SIMPLE_TANGENT_EDGE_MAT));
			ObjectPool<Material>.Add(StringDefine.TEXT_3D_MAIN_2D, bundle.LoadAsset<Material>(StringDefine.TEXT_3D_MAIN_2D));

			// Cursor textures are pooled for every platform that reaches this point.
			ObjectPool<Texture2D>.Add(StringDefine.CURSOR_INPUT_HORIZONTAL, bundle.LoadAsset<Texture2D>(StringDefine.CURSOR_INPUT_HORIZONTAL));
			ObjectPool<Texture2D>.Add(StringDefine.CURSOR_INPUT_VERTICAL, bundle.LoadAsset<Texture2D>(StringDefine.CURSOR_INPUT_VERTICAL));
			ObjectPool<Texture2D>.Add(StringDefine.CURSOR_INPUT_DRAG, bundle.LoadAsset<Texture2D>(StringDefine.CURSOR_INPUT_DRAG));
			ObjectPool<Texture2D>.Add(StringDefine.CURSOR_FORBID, bundle.LoadAsset<Texture2D>(StringDefine.CURSOR_FORBID));

			// On Windows player and editor the emoji texture is skipped here and loaded on demand
			// by GetEmojiTexture.
			if (Application.platform != RuntimePlatform.WindowsPlayer && Application.platform != RuntimePlatform.WindowsEditor)
			{
				ObjectPool<Texture2D>.Add(StringDefine.TEXTURE_EMOJI, bundle.LoadAsset<Texture2D>(StringDefine.TEXTURE_EMOJI));
			}

			// A missing word-art config is logged but does not stop initialization. In that case
			// m_wordArtStyleJson keeps its previous value, which is null by default.
			TextAsset wordArtStyle = bundle.LoadAsset<TextAsset>(StringDefine.WORD_ART_STYLE_CONFIG);
			try
			{
				if (wordArtStyle == null)
				{
					Log.LogError("Can't get word art config." + StringDefine.WORD_ART_STYLE_CONFIG);
				}
				else
				{
					Instance.m_wordArtStyleJson = JsonUtility.FromJson<WordArtGlyphJson>(wordArtStyle.text);
				}
			}
			catch (Exception ex)
			{
				// A JSON parse exception is logged and swallowed, so initialization still reports
				// success.
				Log.LogError(ex);
			}

			try
			{
				// The emoji config is handed to EmojiProxy as raw text. A missing asset or a parse
				// exception is only logged.
				TextAsset emojiText = bundle.LoadAsset<TextAsset>(StringDefine.TEXT_EMOJI);
				if (emojiText == null)
				{
					Log.LogError("Can't get emoji config." + StringDefine.TEXT_EMOJI);
				}
				else
				{
					EmojiProxy.ParseEmoji(emojiText.text);
				}
			}
			catch (Exception ex)
			{
				Log.LogError(ex);
			}

			// Unloading with false releases the bundle but keeps the assets already loaded from
			// it, so the pooled materials stay usable. Any later asset load has to reopen the
			// bundle, as GetEmojiTexture does.
			bundle.Unload(false);
			FlyingText.UnloadUnusedAssets();

			OnInitComplete(true);
		}

		private static void OnInitComplete(bool success)
		{
			// Reads the callback through the static property; with no callback set, the result is
			// dropped.
			if (onInitComplete != null)
			{
				onInitComplete(success);
			}
		}

		/// <summary>
		/// Returns the pooled emoji texture, or loads it on demand from the bundle at
		/// assetBundlePath. Returns null if that bundle cannot be loaded.
		/// </summary>
		public static Texture2D GetEmojiTexture()
		{
			Texture2D tex = ObjectPool<Texture2D>.Get(StringDefine.TEXTURE_EMOJI);
			if (tex == null)
			{
				// A bundle still pooled from an earlier call within the unload delay is reused
				// rather than opened a second time.
				AssetBundle bundle = ObjectPool<AssetBundle>.Get(assetBundlePath);
				if (bundle == null)
				{
					bundle = AssetBundle.LoadFromFile(assetBundlePath);
				}
				if (bundle == null)
				{
					// On this path tex stays null and no unload is scheduled.
					Log.LogError("Gan't load assetbundle." + assetBundlePath);
				}
				else
				{
					ObjectPool<Texture2D>.Add(StringDefine.TEXTURE_EMOJI, bundle.LoadAsset<Texture2D>(StringDefine.TEXTURE_EMOJI));
					// Read back from the pool, so the caller gets whatever the pool now holds
					// under the emoji key.
					tex = ObjectPool<Texture2D>.Get(StringDefine.TEXTURE_EMOJI);
					// The bundle is parked in the pool under its path so the delayed unload below
					// can find and release it.
					ObjectPool<AssetBundle>.Add(assetBundlePath, bundle);
					Task.CreateTask(DealyUnloadAssetBundle(), true);
				}
			}

			return tex;
		}

		/// <summary>
		/// Waits one second, then releases the bundle GetEmojiTexture pooled under assetBundlePath.
		/// The texture it loaded stays alive. If no bundle is pooled under that key by then,
		/// nothing happens.
		/// </summary>
		private static IEnumerator DealyUnloadAssetBundle()
		{
			yield return new WaitForSeconds(1.0f);
			AssetBundle bundle = ObjectPool<AssetBundle>.Get(assetBundlePath);
			if (bundle != null)
			{
				// Removed from the pool before unloading, so a later GetEmojiTexture call loads
				// the bundle fresh instead of getting one that has already been unloaded.
				ObjectPool<AssetBundle>.Remove(assetBundlePath);
				bundle.Unload(false);
			}
		}
	}
}
