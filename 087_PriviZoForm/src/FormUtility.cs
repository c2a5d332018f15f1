using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Debug = UnityEngine.Debug;
using PriviZo.FlyingText3D;
using PriviZo.FlyingText3D.ItemText;
using TextInfo = PriviZo.FlyingText3D.TextInfo;
using UnityEngine;

namespace PriviZo.Form
{
	public static class FormUtility
	{
		public static void ChangeLayer(Transform t, int layer, bool bIncludeChild)
		{
			t.gameObject.layer = layer;
			if (bIncludeChild)
			{
				for (int i = 0; i < t.childCount; i++)
				{
					Transform child = t.GetChild(i);
					child.gameObject.layer = layer;
					ChangeLayer(child, layer, true);
				}
			}
		}

		/// <summary>
		/// 设置GameObject的Layer
		/// </summary>
		/// <param name="gameObject">目标GameObject</param>
		/// <param name="layerId">层级Id</param>
		/// <param name="containChildren">是否包含子物体</param>
		public static void SetLayer(GameObject gameObject, int layerId, bool containChildren = true)
		{
			try
			{
				if (gameObject != null)
				{
					gameObject.layer = layerId;
					if (containChildren)
					{
						Transform transform = gameObject.transform;
						if (transform != null)
						{
							for (int i = 0; i < transform.childCount; i++)
							{
								Transform child = transform.GetChild(i);
								if (child != null)
								{
									SetLayer(child.gameObject, layerId);
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Ignored Error.
#if UNITY_EDITOR
				Debug.LogError(ex.ToString());
#endif
			}
		}

		/// <summary>
		/// 将一个GameObject中含有子物体的全部使用某个Tag
		/// </summary>
		/// <param name="go">目标物体</param>
		/// <param name="tag">目标Tag</param>
		public static void SetTagAllChildren(GameObject go, string tag)
		{
			if (go != null)
			{
				Transform trans = go.transform;
				for (int i = 0; i < trans.childCount; i++)
				{
					trans.GetChild(i).gameObject.tag = tag;
				}
			}
		}

		public static string EncodeColor(Color c)
		{
			int color = (0xFFFFFF) & (ColorToInt(c) >> 8);
			return string.Format("#{0}", DecimalToHex(color));
		}

		public static int ColorToInt(Color c)
		{
			int color = 0;
			color |= Mathf.RoundToInt(c.r * 255) << 24;
			color |= Mathf.RoundToInt(c.g * 255) << 16;
			color |= Mathf.RoundToInt(c.b * 255) << 8;
			color |= Mathf.RoundToInt(c.a * 255);
			return color;
		}

		public static string DecimalToHex(int num)
		{
			num &= 0xFFFFFF;
			return num.ToString("X6");
		}

		public static Color HexToColor(string hex)
		{
			hex = hex.TrimStart('#');
			byte r = byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber);
			byte g = byte.Parse(hex.Substring(2, 2), NumberStyles.HexNumber);
			byte b = byte.Parse(hex.Substring(4, 2), NumberStyles.HexNumber);
			return new Color32(r, g, b, 255);
		}

		public static TextInfo GetTextInfo(float fontSize, string text, Justify justify = Justify.Left, bool hasBorder = true, float maxWidth = 0)
		{
			TextInfo textInfo = TextInfo.DefaultITextInfo();
			textInfo.richInfo.size = fontSize;
			textInfo.textWidth = 10000f;
			textInfo.textHeight = 0f;
			textInfo.textDirection = TextDirection.Horizontal;
			textInfo.textAdaption = TextAdaption.NoAdaption;
			textInfo.isInfinityLineWidth = true;
			if (!hasBorder)
			{
				textInfo.padding.right = textInfo.padding.left = 0f;
				textInfo.padding.bottom = textInfo.padding.top = 0f;
			}
			textInfo.maxWidth = maxWidth;
			textInfo = ParseText(text, textInfo, justify);
			return textInfo;
		}

		public static TextInfo ParseText(string text, TextInfo textInfo, Justify justify)
		{
			List<CharInfo> chars = AnalysisUtility.ParseText(text);
			for (int i = 0; i < chars.Count; i++)
			{
				chars[i].richInfo.size = textInfo.richInfo.size;
			}
			List<List<CharInfo>> paragraphs = ParagraphHelper.SplitParagraph(chars);
			List<Paragraph> addParagraphInfo = new List<Paragraph>(paragraphs.Count);
			for (int i = 0; i < paragraphs.Count; i++)
			{
				Paragraph paragraph = new Paragraph();
				paragraph.index = 0;
				paragraph.paragraphExtend.justify = justify;
				paragraph.paragraphExtend.lineSpacing = Text3DSetting.LineSpacing;
				paragraph.textNumberInfo.NumberType = TextNumberType.None;
				paragraph.paragraphExtend.numberType = TextNumberType.None;
				paragraph.InsertCharInfo(paragraphs[i], 0);
				addParagraphInfo.Add(paragraph);
			}
			textInfo.paragraphInfo = addParagraphInfo;
			textInfo.text = text;
			textInfo.paragraphExtend.justify = justify;
			return textInfo;
		}

		/// <summary>
		/// 查找目标物体下的子物体
		/// </summary>
		/// <param name="_target">目标物体</param>
		/// <param name="_childName">子物体的名字</param>
		/// <param name="includeInactive">是否包含未激活的子物体</param>
		/// <returns>返回Transform</returns>
		public static Transform FindDeepChild(GameObject _target, string _childName, bool includeInactive = true)
		{
			Transform childTransform = null;
			// 直接查找子物体
			childTransform = _target.transform.Find(_childName);
			if (childTransform == null)
			{
				// 否则继续查找子物体
				int tempCount = _target.transform.childCount;
				for (int i = 0; i < tempCount; i++)
				{
					Transform item = _target.transform.GetChild(i);
					if (!includeInactive && !item.gameObject.activeSelf)
					{
						continue;
					}
					// 递归找
					childTransform = FindDeepChild(item.gameObject, _childName, includeInactive);
					// 如果已找到，则返回找到的物体
					if (childTransform != null)
						return childTransform;
				}
			}
          
			return childTransform;
		}

		/// <summary>
		/// 鼠标点击位置是否在物品Item上
		/// </summary>
		/// <param name="itemRect">物品Item的RectTransform</param>
		/// <param name="mousePos">鼠标点击的位置</param>
		/// <returns></returns>
		public static bool CheckMouseIsInPPTItem(RectTransform itemRect, Vector2 mousePos)
		{
			Vector3[] itemRectArray = new Vector3[4];
			//获取物体四个顶点的坐标
			itemRect.GetWorldCorners(itemRectArray);
			Vector3 a = itemRectArray[0];
			Vector3 b = itemRectArray[1];
			Vector3 c = itemRectArray[2];
			Vector3 d = itemRectArray[3];
			Vector2 point1 = RectTransformUtility.WorldToScreenPoint(FormDisplayManager.Instance.MainCamera, a);
			Vector2 point2 = RectTransformUtility.WorldToScreenPoint(FormDisplayManager.Instance.MainCamera, b);
			Vector2 point3 = RectTransformUtility.WorldToScreenPoint(FormDisplayManager.Instance.MainCamera, c);
			Vector2 point4 = RectTransformUtility.WorldToScreenPoint(FormDisplayManager.Instance.MainCamera, d);
			return PointInQuadrangle(point1, point2, point3, point4, mousePos);
		}

		public static bool PointInQuadrangle(Vector2 a, Vector2 b, Vector2 c, Vector2 d, Vector2 p)
		{
			double s = triangleArea(a, b, p) + triangleArea(b, c, p) + triangleArea(c, d, p) + triangleArea(d, a, p);
			double s1 = triangleArea(a, b, c) + triangleArea(c, d, a);
			if (!Mathf.Approximately((float)s, (float)s1))
				return false;
			return true;
		}

		private static double triangleArea(Vector2 a, Vector2 b, Vector2 c)
		{
			double area = Math.Abs(((double)a.x * b.y + (double)b.x * c.y + (double)c.x * a.y - (double)b.x * a.y - (double)c.x * b.y - (double)a.x * c.y) / 2.0);
			return area;
		}

		private static Dictionary<string, AssetBundle> _abPool = new Dictionary<string, AssetBundle>();
		private static bool _isInitObjectPool = false;
		public static T GetAssetFromAssetBundle<T>(string path, string name) where T : UnityEngine.Object
		{
			T obj = ObjectPool<T>.Get(name);
			if (obj == null)
			{
              
				if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer)
				{
					path = Path.GetFullPath(path);
				}
				AssetBundle ab = null;

				bool Reload40Frame = true;
				if (!_abPool.TryGetValue(path, out ab))
				{
					ab = AssetBundle.LoadFromFile(path);
					_abPool[path] = ab;
					Reload40Frame = false;
				}

				obj = ab.LoadAsset<T>(name);

				if (!_isInitObjectPool)
				{
					InitObjectPool(ab);
				}

				if (Reload40Frame == false)
				{
					DelayDoing doing = new GameObject("FromDelayDoing", typeof(DelayDoing)).GetComponent<DelayDoing>();
					doing.delayFrame = 10;
					doing.onDelayEnd = OnDealyDoingEnd;
					doing.obj = path;
				}
			}

			return obj;
		}

		private static void OnDealyDoingEnd(object o)
		{
			if (o != null && o is string)
			{
				string path = o as string;
				AssetBundle ab;
				if (_abPool.TryGetValue(path, out ab))
				{
					ab.Unload(false);
					_abPool.Remove(path);
				}
			}
		}

		//初始化必要的资源
		private static void InitObjectPool(AssetBundle ab)
		{
			if (ab != null)
			{
				_isInitObjectPool = true;

				ObjectPool<Texture2D>.Add("Cursor_arrow.png", ab.LoadAsset<Texture2D>("Cursor_arrow.png"));
				ObjectPool<Texture2D>.Add("Cursor_vertical.png", ab.LoadAsset<Texture2D>("Cursor_vertical.png"));
				ObjectPool<Texture2D>.Add("Cursor_horizontal.png", ab.LoadAsset<Texture2D>("Cursor_horizontal.png"));

				ObjectPool<Sprite>.Add("card_area0.png", ab.LoadAsset<Sprite>("card_area0.png"));
				ObjectPool<Sprite>.Add("card_area1.png", ab.LoadAsset<Sprite>("card_area1.png"));

				ObjectPool<GameObject>.Add("card_area1.png", ab.LoadAsset<GameObject>("FormItemPrefab.prefab"));
				ObjectPool<GameObject>.Add("H_PartingLine.prefab", ab.LoadAsset<GameObject>("H_PartingLine.prefab"));
				ObjectPool<GameObject>.Add("V_PartingLine.prefab", ab.LoadAsset<GameObject>("V_PartingLine.prefab"));
				ObjectPool<GameObject>.Add("Table.prefab", ab.LoadAsset<GameObject>("Table.prefab"));

				ObjectPool<Shader>.Add("3DTextUGUI.shader", ab.LoadAsset<Shader>("3DTextUGUI.shader"));
				ObjectPool<Shader>.Add("3DText-PanelUGUI.shader", ab.LoadAsset<Shader>("3DText-PanelUGUI.shader"));
				ObjectPool<Shader>.Add("3DText-WordArtUGUI.shader", ab.LoadAsset<Shader>("3DText-WordArtUGUI.shader"));
				ObjectPool<Shader>.Add("3DText-WordArtUGUI.shader", ab.LoadAsset<Shader>("3DText-WordArtUGUI.shader"));

				ObjectPool<Material>.Add("FormMat.mat", ab.LoadAsset<Material>("FormMat.mat"));
			}
		}

		/// <summary>
		/// 判断指定方向是否面对相机
		/// </summary>
		/// <param name="cam">相机</param>
		/// <param name="dirTarget">指定方向</param>
		/// <returns>正向相机返回true,反之返回false</returns>
		public static bool IsFacedWithCamera(Camera cam, Vector3 dirTarget)
		{
			bool isFacedWithCamera = true;
			Vector3 dirCamForward = cam.transform.forward;
			//计算相机方向与指定方向的夹角
			float angle = Vector3.Angle(dirTarget, dirCamForward);
			//夹角>90度判定为反方向
			if (angle <= 90)
			{
				isFacedWithCamera = true;
			}
			else
			{
				isFacedWithCamera = false;
			}
			return isFacedWithCamera;
		}

		/// <summary>
		/// 获取2d模型八个世界坐标点
		/// </summary>
		/// <param name="transTarget">指定的目标模型的Transform</param>
		/// <returns></returns>
		public static List<Vector3> Get2DBounds(Transform transTarget)
		{
			List<Vector3> listPos = new List<Vector3>();
			BoxCollider boxCollider = transTarget.GetComponent<BoxCollider>();
			if (boxCollider == null)
			{
				return listPos;
			}

			float size_x = boxCollider.size.x;
			float size_y = boxCollider.size.y;
			float size_z = boxCollider.size.z;
			float center_x = boxCollider.center.x;
			float center_y = boxCollider.center.y;
			float center_z = boxCollider.center.z;
			float lossscale_x = transTarget.lossyScale.x;
			float lossyscale_y = transTarget.lossyScale.y;
			float lossyscale_z = transTarget.lossyScale.z;
          
			//以下x,y,z均乘于中心点的偏移量及缩放量
			Vector3 lossy_y = transTarget.up * lossyscale_y * size_y * 0.5f;
			Vector3 lossy_x = transTarget.right * lossscale_x * size_x * 0.5f;
			Vector3 lossy_z = transTarget.forward * lossyscale_z * size_z * 0.5f;
			Vector3 center = transTarget.up * center_y * lossyscale_y + transTarget.right * center_x * lossscale_x + transTarget.forward * center_z * lossyscale_z;

			//8个顶点位置
			Vector3 pos1 = transTarget.position + lossy_y - lossy_x + center;
			Vector3 pos2 = transTarget.position + lossy_y + center;
			Vector3 pos3 = transTarget.position + lossy_y + lossy_x + center;
			Vector3 pos4 = transTarget.position - lossy_y + center;
			Vector3 pos5 = transTarget.position - lossy_y - lossy_x + center;
			Vector3 pos6 = transTarget.position - lossy_x + center;
			Vector3 pos7 = transTarget.position - lossy_y + lossy_x + center;
			Vector3 pos8 = transTarget.position + lossy_x + center;

			listPos.Add(pos1);
			listPos.Add(pos2);
			listPos.Add(pos3);
			listPos.Add(pos4);
			listPos.Add(pos5);
			listPos.Add(pos6);
			listPos.Add(pos7);
			listPos.Add(pos8);
			return listPos;
		}

		internal static void SetTextSortingOrder(ItemFormComp itemForm, GameObject obj, int offset)
		{

			if (obj != null && itemForm is ItemFormComp)
			{
				Renderer[] ts = obj.GetComponentsInChildren<Renderer>(true);
				if (ts != null)
				{
					foreach (Renderer r in ts)
					{
						Material[] mats = r.materials;
						for (int i = 0; i < mats.Length; ++i)
						{
							bool usemat = useCustomMaterial(mats[i]);
							if (usemat)
							{
								ReplaceShader(mats[i]);
							}
						}
						r.materials = mats;
						r.sortingOrder = itemForm.SortingOrder + 3 + offset;
					}
				}
			}
		}

		private static bool useCustomMaterial(Material mat)
		{

			if (mat.shader.name == "3DText/3DText")
			{
				return true;
			}
			else if (mat.shader.name == "3DText/Panel")
			{
				return true;
			}
			else if (mat.shader.name == "3DText/WordArt")
			{
				return true;
			}
			else if (mat.shader.name == "Blend/CombineImage")
			{
				return true;
			}
			return false;
		}

		private static void ReplaceShader(Material mat)
		{
			if (mat != null)
			{
				string shadername = string.Empty;
				if (mat.shader.name == "3DText/3DText")
				{
					shadername = "3DTextUGUI.shader";
				}
				if (mat.shader.name == "3DText/Panel")
				{
					shadername = "3DText-PanelUGUI.shader";
				}
				if (mat.shader.name == "3DText/WordArt")
				{
					shadername = "3DText-WordArtUGUI.shader";
				}
				if (mat.shader.name == "Blend/CombineImage")
				{
					shadername = "3DText-WordArtUGUI.shader";
				}
				mat.shader = FormUtility.GetAssetFromAssetBundle<Shader>
                (FormModule.Instance.AssetBundlePath, shadername);
			}
		}
	}
}
