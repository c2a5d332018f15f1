/*
 * Built-in catalogue of video display styles. VideoStyle is a plain record holding an id, a name,
 * a category, an icon, scale, screen ratio and offset, abName, animation settings and optional
 * frame paths. VideoStyleData builds the catalogue once, on first access to Instance, filing each
 * style into a list for its VideoStyleType. It answers lookups by category, as one flat list, or
 * by id. The dictionary and the per-category lists it hands out are the live catalogue, so changes
 * made through them last for the rest of the process.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PriviZo.MediaComponent {
	public class VideoStyle {

		public int id = 0;
		public string name = "";
		public VideoStyleType videoStyleType;
		public string icon = "";

		public Vector3 modelScaleBase;
		public Vector2 screenRatio;
		public Vector3 screenOffset;
		public string abName;
		public float animationTime = 0;
		public Vector3 screenRotation = Vector3.zero;
		public string[] gifs;

		public VideoStyle() {
		}

		/// <summary>
		/// The optional trailing arguments default to no animation time, a zero rotation and no
		/// frame paths; in this catalogue only the style with id 7 passes paths.
		/// </summary>
		public VideoStyle(int _id, string _name, VideoStyleType _videoStyleType, string _icon, Vector3 _modelScaleBase, Vector2 _screenRatio, Vector3 _screenOffset, string _abName, float _animationTime = 0, Vector3 _screenRotation = new Vector3(), string[] gifs = null) {
			id = _id;
			name = _name;
			videoStyleType = _videoStyleType;
			icon = _icon;
			modelScaleBase = _modelScaleBase;
			screenRatio = _screenRatio;
			screenOffset = _screenOffset;
			abName = _abName;
			animationTime = _animationTime;
			screenRotation = _screenRotation;
			// The array is kept by reference, not copied.
			this.gifs = gifs;
		}
	}

	public class VideoStyleData {
		/// <summary>
		/// Created lazily on first Instance access, with no lock, unlike ItemManager.
		/// </summary>
		private static VideoStyleData _shapeInfo = null;

		/// <summary>
		/// One list per category; lookups see styles in the order they were added.
		/// </summary>
		private readonly Dictionary<VideoStyleType, List<VideoStyle>> _dicShape = new Dictionary<VideoStyleType, List<VideoStyle>>();

		private VideoStyleData() {
			loadConfig();
		}

		public static VideoStyleData Instance
		{
			get
			{
				if (_shapeInfo == null)
				{
					_shapeInfo = new VideoStyleData();
				}
				return _shapeInfo;
			}
		}

		public Dictionary<VideoStyleType, List<VideoStyle>> GetAllStyleAsDictionary()
		{
			return _dicShape;
		}

		/// <summary>
		/// Joins three categories in a fixed order and leaves out the two default buckets. With
		/// this catalogue the result is ids 0, 1, 2, 4, 8 to 14, then 7: twelve styles, in a new
		/// list on each call.
		/// </summary>
		public List<VideoStyle> getAllStyleAsList() {
			List<VideoStyle> lstVideoStyle = new List<VideoStyle>();
			lstVideoStyle.AddRange(_dicShape[VideoStyleType.NoneStyle]);
			lstVideoStyle.AddRange(_dicShape[VideoStyleType.Entity]);
			lstVideoStyle.AddRange(_dicShape[VideoStyleType.Concept]);
			return lstVideoStyle;
		}

		/// <summary>
		/// Throws KeyNotFoundException for a type with no bucket in loadConfig.
		/// </summary>
		public List<VideoStyle> getStyleByType(VideoStyleType type) {
			// Returns the catalogue's own list, so adding to it changes later lookups.
			return _dicShape[type];
		}

		/// <summary>
		/// Scans the flattened list in order; the first match wins and an absent id returns null.
		/// Example: id 7 is the twelfth and last entry checked, and id 3 is never added, so it
		/// returns null.
		/// </summary>
		public VideoStyle getStyleByID(int id) {
			List<VideoStyle> lst = getAllStyleAsList();
			int count = lst.Count;
			for (int i = 0; i < count; i++) {
				if (lst[i].id == id) {
					return lst[i];
				}
			}
			return null;
		}

		/// <summary>
		/// All five buckets are created before any style is added, because addVideoStyleConfig
		/// indexes the dictionary and would throw KeyNotFoundException for a missing category.
		/// </summary>
		private void loadConfig() {
			_dicShape.Add(VideoStyleType.NoneStyle, new List<VideoStyle>());
			_dicShape.Add(VideoStyleType.Entity, new List<VideoStyle>());
			_dicShape.Add(VideoStyleType.Concept, new List<VideoStyle>());
			// The video bar's two groups: no style of this catalogue is in either, so its first page takes them in catalogue order.
			_dicShape.Add(VideoStyleType.defaultCommonStyle, new List<VideoStyle>());
			_dicShape.Add(VideoStyleType.defaultWithTextStyle, new List<VideoStyle>());

			//新加(恢复无格式效果)
			VideoStyle noneStyle = new VideoStyle(0, "无样式", VideoStyleType.NoneStyle, "normal", new Vector3(1, 1, 0), Vector2.one, Vector3.zero, "");

			// Positional arguments are id, name, category, icon path, base model scale, screen
			// ratio, screen offset, then abName; the ids in this catalogue skip 3, 5 and 6.
			VideoStyle monitorCrt = new VideoStyle(1, "旧电视机", VideoStyleType.Entity, "DSJ-CRT", new Vector3(0.8f, 0.7f, 0.55f), new Vector2(0.667f, 0.68f), new Vector3(-0.05f, 0.03f, -0.22f), "DSJ-CRT");
			VideoStyle monitorM3D = new VideoStyle(2, "显示器", VideoStyleType.Entity, "Monitor", new Vector3(0.7056462f, 0.5290568f, 0.1990651f), new Vector2(0.95f, 0.68f), new Vector3(0, 0.125f, 0.06f), "Monitor");
			VideoStyle monitorLed = new VideoStyle(4, "电视机", VideoStyleType.Entity, "DSJ-LED", new Vector3(1.4f, 0.88f, 0.05f), new Vector2(0.98f, 0.9f), new Vector3(0f, 0.05f, -0.25f), "DSJ-LED");
			// The only Concept style, and the only one with an animation time (1.5) and a list of
			// 23 frame paths.
			VideoStyle rollerShadows = new VideoStyle(7, "卷轴", VideoStyleType.Concept, "juanzhou/juanzhou_001", new Vector3(1.05f, 0.5f, 0.04f), new Vector2(0.8f, 0.8f), new Vector3(0, 0f, -0.09f), "JuanZhou", 1.5f, Vector3.zero, new string[]{
					"juanzhou/juanzhou_001",
					"juanzhou/juanzhou_002",
					"juanzhou/juanzhou_003",
					"juanzhou/juanzhou_004",
					"juanzhou/juanzhou_005",
					"juanzhou/juanzhou_006",
					"juanzhou/juanzhou_007",
					"juanzhou/juanzhou_008",
					"juanzhou/juanzhou_009",
					"juanzhou/juanzhou_010",
					"juanzhou/juanzhou_011",
					"juanzhou/juanzhou_012",
					"juanzhou/juanzhou_013",
					"juanzhou/juanzhou_014",
					"juanzhou/juanzhou_015",
					"juanzhou/juanzhou_016",
					"juanzhou/juanzhou_017",
					"juanzhou/juanzhou_018",
					"juanzhou/juanzhou_019",
					"juanzhou/juanzhou_020",
					"juanzhou/juanzhou_021",
					"juanzhou/juanzhou_022",
					"juanzhou/juanzhou_023"});
			VideoStyle picFrame2DSolidAngular = new VideoStyle(8, "相框1", VideoStyleType.Entity, "huakuang01", new Vector3(1f, 1f, 0.03f), new Vector2(0.505f, 0.36f), new Vector3(0, 0f, -0.02f), "huakuang01");
			VideoStyle picFrame2DCurve = new VideoStyle(9, "相框2", VideoStyleType.Entity, "huakuang02", new Vector3(1, 1, 0.05f), new Vector2(0.37f, 0.37f), new Vector3(0f, 0, -0.03f), "huakuang02");
			VideoStyle picFrame2D = new VideoStyle(10, "相框3", VideoStyleType.Entity, "xiangkuang2", new Vector3(1, 1, 0.03f), new Vector2(0.71f, 0.57f), new Vector3(0f, -0.05f, -0.03f), "xiangkuang2");
			VideoStyle square3DBlackboard = new VideoStyle(11, "广告牌", VideoStyleType.Entity, "Billboard2", new Vector3(4.106778f, 2.352691f, 0.9368514f), new Vector2(0.87f, 0.62f), new Vector3(0, 0.152f, -0.013f), "Billboard2");
			VideoStyle floorBulletinBoard3DCurve = new VideoStyle(12, "落地广告牌", VideoStyleType.Entity, "Billboard1", new Vector3(3.957851f, 1.670371f, 0.6994684f), new Vector2(0.96587f, 0.891f), new Vector3(0.0f, 0.015f, 0.29f), "Billboard1");
			// The only style given a non-zero screenRotation.
			VideoStyle floorBulletinBoard3DSolidAngular = new VideoStyle(13, "画板", VideoStyleType.Entity, "Blackboard1", new Vector3(0.7264972f, 1.418967f, 0.5206923f), new Vector2(0.8322f, 0.62f), new Vector3(0.0f, 0.1554f, -0.166f), "Blackboard1", 0f, new Vector3(-143.8f, 0f, 180f));
			VideoStyle floorBulletinBoard3DSolidAngular1 = new VideoStyle(14, "展板", VideoStyleType.Entity, "GuangGaoPai_03", new Vector3(0.3764766f, 0.7019562f, 0.1567872f), new Vector2(0.79f, 0.658f), new Vector3(0.005f, 0.037f, 0.012f), "GuangGaoPai_03");

			// This adds ten Entity styles and one each for NoneStyle and Concept; the two default
			// buckets stay empty.
			addVideoStyleConfig(noneStyle);
			addVideoStyleConfig(monitorCrt);
			addVideoStyleConfig(monitorM3D);
			addVideoStyleConfig(monitorLed);
			addVideoStyleConfig(rollerShadows);

			addVideoStyleConfig(picFrame2DSolidAngular);
			addVideoStyleConfig(picFrame2DCurve);
			addVideoStyleConfig(picFrame2D);
			addVideoStyleConfig(square3DBlackboard);
			addVideoStyleConfig(floorBulletinBoard3DCurve);
			addVideoStyleConfig(floorBulletinBoard3DSolidAngular);
			addVideoStyleConfig(floorBulletinBoard3DSolidAngular1);
		}
		
		/// <summary>
		/// Files a style under its own videoStyleType; a style added twice would appear twice.
		/// </summary>
		private void addVideoStyleConfig(VideoStyle style) {
			_dicShape[style.videoStyleType].Add(style);
		}
	}
}
