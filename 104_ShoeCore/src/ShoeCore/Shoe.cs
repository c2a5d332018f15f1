/*
 * Builds a shoe from a fixed set of part slots and drives their blend shapes from one foot slider
 * value. Init or Init_Async must run first: they attach the template animator, create
 * FootAnimPercent, initialise every part and then install each configured part mesh. Per-part bind
 * data and virtual bone data are read from JSON under streaming assets and cached by name. Slider
 * changes are sampled through XuanManager, copied onto the part skins by blend shape name, and
 * refresh decorators and mesh colliders. CombindWholeShoe bakes the parts and their decorators
 * into one static mesh.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CommonUtility;
using DecoratorCore;
using UnityEngine;
using UniRx;
using VirtualBoneSystem;
using Object = UnityEngine.Object;

namespace ShoeCore
{
	public class Shoe : MonoBehaviour
	{
		#region MyRegion

		public enum Sex
		{
			Man = 0,
			Woman
		}

		public enum Style
		{
			Default = 0
		}

		public enum Age
		{
			Child = 0,
			Young
		}

		/// <summary>
		/// Filled by VerifyBindData from files and by AddNewMeshBindData. No shown code removes
		/// entries, so a cached entry wins over later file changes.
		/// </summary>
		private Dictionary<string, MeshBlendShapeData> md_cacheMap = new Dictionary<string, MeshBlendShapeData>();
		private Dictionary<string, VBSCacheData> vbs_cacheMap = new Dictionary<string, VBSCacheData>();
		/// <summary>
		/// Rebuilt on every CombindWholeShoe call and keyed by renderer name, so two part skins
		/// with the same name make Add throw.
		/// </summary>
		private Dictionary<string, List<ShoeSerializer.BlendShapeData>> tempCacheBS;

		/// <summary>
		/// Array order matters: in InitParts the first part that passes the bind check supplies the
		/// starting foot percent.
		/// </summary>
		private ShoePart[] parts =
		{
			new ShoeFace(),
			new ShoeHeel(),
			new ShoeBottom(),
			new ShoeWater(),
			new ShoeTube(),
			new ShoeBackHeel()
		};

		#endregion

		public GameObject PartContents;
		/// <summary>
		/// Init and Init_Async replace this property, so subscriptions made earlier by
		/// RegistFootSlider stay on the old instance.
		/// </summary>
		public FloatReactiveProperty FootAnimPercent;
		[HideInInspector] public Style style;
		[HideInInspector] public Sex sex;
		[HideInInspector] public Age age;

		//====================main fucntions===========

		//初始化所有Part，用模板animation
		public void Init()
		{
			JsonConfigManager.singleton.InitJsonConfig();

			var anim = GetComponent<Animator>();
			if (anim == null) anim = gameObject.AddComponent<Animator>();
			anim.runtimeAnimatorController = ShoeMaster.singleton.Load<RuntimeAnimatorController>("TemplateAnimController");
			FootAnimPercent = new FloatReactiveProperty(0f);
			foreach (var part in parts) part.Init(gameObject);
			// Runs last because InitParts writes to FootAnimPercent and reads each part's fbxObj,
			// which the part's own Init sets up.
			InstallAllPartsByDefaultConfig();
		}

		public IObservable<Shoe> Init_Async()
		{
			return Observable.Create<Shoe>(observer =>
			{
				// 注意了：异步化最典型的场景就是 Awake 场景。
				// 当你使用协程初始化资源的时候，整个资源的管理是很困难的，你会遇到各种陷阱：
				// 比如存在多个初始化协程的互相影响（这种情况很常见），没办法共享资源，依赖Wait等等。
				//而没有异步化的时候，只要前者资源没有加载完所有的后者都会进入等待，这使得资源管理相当简单。

				var animator = GetComponent<Animator>();
				if (animator == null) animator = gameObject.AddComponent<Animator>();
				// This load is not among the observables awaited below, so the shoe can be emitted
				// before the controller is assigned.
				ShoeMaster.singleton.LoadAsync<RuntimeAnimatorController>("TemplateAnimController").Subscribe(_ => animator.runtimeAnimatorController = _);
				FootAnimPercent = new FloatReactiveProperty(0f);

				var initObservables = parts.Select(x => x.InitPart_Async(gameObject)).ToList();
				// Only completion matters: once every part's init observable completes, the parts
				// are installed and the shoe is emitted once.
				Observable.WhenAll(initObservables).Subscribe(_ => { }, () =>
				{
					InstallAllPartsByDefaultConfig();
					observer.OnNext(this);
					observer.OnCompleted();
				});
				return (observer as IDisposable) ?? Disposable.Empty;
			});
		}

		private void InstallAllPartsByDefaultConfig()
		{
			// Parts are installed with the shoe at the world origin and unrotated.
			transform.position = Vector3.zero;
			transform.rotation = Quaternion.identity;
			InitParts();
		}

		private void InitParts()
		{
			// -1 marks that no part has supplied a percent yet.
			float percent = -1f;
			foreach (var subPart in parts)
			{
				if (subPart.fbxObj == null)
				{
					Debug.LogFormat("部件：{0} 没有配置", subPart.GetType().ToString());
					continue;
				}

				MeshBlendShapeData blendData = VerifyBindData(subPart.fbxObj);
				VBSCacheData vbsData = VerifyVirtualBoneData(subPart.fbxObj);

				// A part with no bind file gets an empty MeshBlendShapeData, so it is logged and
				// skipped without being installed.
				if (!CheckMeshData(blendData))
					continue;
				subPart.CacheVirtualBoneSystem(vbsData);
				subPart.ChangePart(subPart.fbxObj, blendData);
				// Example: if the face has no fbxObj and the heel's data has percent 0.3, the
				// slider starts at 0.3 and later parts cannot change it.
				if (percent == -1f)
					percent = blendData.percent;
			}

			if (percent != -1)
				FootAnimPercent.SetValueAndForceNotify(percent);
			// Runs even when percent is still -1 because no part was installed.
			XuanManager.singleton.SampleXiexuanAnimWithFoot(percent);
			SamplePartsWithFoot();
		}

		//========== 公共方法===========
		public ShoePart GetShoePart(Type ShoeType)
		{
			// Matches the exact runtime type only and returns null when no slot has it.
			return parts.FirstOrDefault(x => x.GetType() == ShoeType);
		}

		public List<ShoePart> GetAllShoePart()
		{
			return parts.ToList();
		}

		public List<ShoePart> GetAllShoePartNotNull()
		{
			return parts.Where(x => x.partIns != null).Select(x => x).ToList();
		}

		public void TakeOffPart(Type partType)
		{
			// A type with no matching slot gives null here, so the call throws.
			GetShoePart(partType).TakeOffCurrentPart();
		}

		public void OnChangePart(Type partType, GameObject partObj)
		{
			var waterPart = GetShoePart(partType);

			var blendData = VerifyBindData(partObj);
			var vbsData = VerifyVirtualBoneData(partObj);

			// The data is looked up before this check, so a part with no bind file is rejected
			// without changing the slot.
			if (!CheckMeshData(blendData))
			{
				Debug.LogErrorFormat("No Bind Data For this Part{0}", partObj.name.RemoveCloneString());
				return;
			}

			waterPart.CacheVirtualBoneSystem(vbsData);
			waterPart.ChangePart(partObj, blendData);

			// Global modifications and the extension are refreshed only after the new mesh is in
			// place.
			ShoeMaster.singleton.OnRefreshAllModify();
			ShoeMaster.singleton.shoeExtension.OnChangePart(waterPart);
		}


		//====================main fucntions end===============


		public void SetupPartNewSkin(SkinnedMeshRenderer skin)
		{
			// RegistFootSlider subscribes to FootAnimPercent, so Init must have run first.
			skin.transform.SetParent(PartContents.transform);

			RegistFootSlider(skin);
		}

		private void SamplePartsWithFoot()
		{
			var allmesh = GetPartsSkin();
			if (allmesh.IsNullOrEmpty())
				return;
			var xiexuanMesh = XuanManager.singleton.GetXiexuanSkin();
			// Only skins with more than five shapes are synced, from the xiexuan skin's first five
			// shapes. Example: if its shape 2 is "Toe" at weight 40, a part shape named "toe" gets
			// 40, since names are compared case-insensitively.
			var normalShapes = allmesh.Where(x => x.sharedMesh.blendShapeCount > 5).ToList();

			for (var i = 0; i < 5; i++)
			foreach (var skin in normalShapes)
			for (int shapeIndex = skin.sharedMesh.blendShapeCount,
				j = 0;
				j < shapeIndex;
				j++)
				if (skin.sharedMesh.GetBlendShapeName(j).Equals(xiexuanMesh.sharedMesh.GetBlendShapeName(i), StringComparison.OrdinalIgnoreCase))
					skin.SetBlendShapeWeight(j, xiexuanMesh.GetBlendShapeWeight(i));
		}

		//====================private method===================

		private VBSCacheData VerifyVirtualBoneData(GameObject partObj)
		{
			// while input is a ins , remove the clone
			var name = partObj.name.RemoveCloneString();
			var resckey = vbs_cacheMap.Keys.ToList().Find(x => x == name);
			if (resckey != null)
				return vbs_cacheMap[resckey];


			// Example: a part named Heel01 reads
			// BindDatas/Heel01/Heel01VirtualBoneSystemData.json.
			var path = Application.streamingAssetsPath + "/ShoeEditor/BindDatas" + "/" + name;
			var jsonPath = path + "/" + name + "VirtualBoneSystemData.json";
			// A missing file yields empty data that is not cached, so the disk is checked again on
			// the next call.
			if (!File.Exists(jsonPath))
				return new VBSCacheData();
			var data = GetVBSCacheData(jsonPath, name);
			vbs_cacheMap.Add(name, data);
			return data;
		}

		private MeshBlendShapeData VerifyBindData(GameObject partObj)
		{
			var name = partObj.name.RemoveCloneString();
			var resckey = md_cacheMap.Keys.ToList().Find(x => x == name);
			if (resckey != null)
				return md_cacheMap[resckey];
			var path = Application.streamingAssetsPath + "/ShoeEditor/BindDatas" + "/" + name;
			var jsonPath = path + "/" + name + "BindData.json";
			// As above, a missing BindData file returns an empty result that is not cached.
			if (!File.Exists(jsonPath))
				return new MeshBlendShapeData();
			var data = GetBindData(jsonPath);
			md_cacheMap.Add(name, data);
			return data;
		}

		private bool CheckMeshData(MeshBlendShapeData md)
		{
			if (md.isEmpty())
			{
				Debug.LogError("The Mesh Bind Data is null Plz Bind Shoe First!");
				return false;
			}

			return true;
		}

		public MeshBlendShapeData GetBindData(string path)
		{
			var data = File.ReadAllText(path);
			return SkinnedMeshSerializer.GetBlendShapeDataFromJson(data);
		}

		public VBSCacheData GetVBSCacheData(string path, string partName)
		{
			var data = File.ReadAllText(path);
			var vbs = LitJson.JsonMapper.ToObject<List<VirtualVertexInfo_Vetex>>(data);
			var cache = new VBSCacheData
			{
				partInsName = partName,
				vbsData = vbs
			};
			return cache;
		}

		public PartBindBoneData GetBoneData(string path)
		{
			var data = File.ReadAllText(path);
			var bpb = LitJson.JsonMapper.ToObject<PartBindBoneData>(data);
			return bpb;
		}

		private void RegistFootSlider(SkinnedMeshRenderer skin)
		{
			// The subscription is tied to the skin's lifetime through AddTo. A ReactiveProperty
			// pushes its current value on subscribe, so the skin is sampled at once.
			FootAnimPercent.Subscribe(_ =>
			{
				if (skin != null)
				{
					XuanManager.singleton.SampleXiexuanAnimWithFoot(_);
					SamplePartsWithFoot();
					RefreshDecoratorsPos();
				}
			}).AddTo(skin);

			// The skin must carry a MeshCollider. It is baked from the current pose now, and again
			// once the slider value has held still for half a second.
			var mc = skin.GetComponent<MeshCollider>();
			mc.sharedMesh = skin.GetCurrentMesh();
			FootAnimPercent.ObserveEveryValueChanged(x => x.Value)
				.Throttle(TimeSpan.FromSeconds(.5f))
				.Subscribe(a => mc.sharedMesh = skin.GetCurrentMesh()).AddTo(skin);
		}


		/*在主场景通过射线选鞋方式，获取鞋子配置。
		此射线选择方式比ApplySide方式性能优胜：ApplySide之于鞋子配置数量呈O(n)增长，而射线选择方式为o(1)增长。*/
		public void RefreshDecoratorsPos()
		{
			foreach (var part in parts) part.decoInfo.RefreshDecoratorsPos();
		}

		public ShoePart FindRayHitShoePart(RaycastHit ray)
		{
			var name = ray.transform.name.RemoveCloneString();
			// Matches case-insensitively, unlike FindGameObjectShoePart below, which needs an
			// exact match.
			return parts.Where(x => x.fbxName != null).ToList().Find(x => x.fbxName.Equals(name, StringComparison.OrdinalIgnoreCase));
		}

		public int FindTriangleBelong(int triangleIndex, GameObject part)
		{
			// Returns -1 when no installed part owns the object.
			foreach (var shoePart in parts)
				if (shoePart.partIns != null && shoePart.partIns.gameObject == part)
					return shoePart.FindTriangleBelong(triangleIndex);
			return -1;
		}

		public ShoePart FindGameObjectShoePart(GameObject partGo)
		{
			var name = partGo.name.RemoveCloneString();
			return parts.Where(x => x.fbxName != null).ToList().Find(x => x.fbxName == name);
		}

		//合成静态模型
		public GameObject CombindWholeShoe()
		{
			//合并前，先储存mesh的genral blendshape信息，合并后再赋值回去。
			tempCacheBS = new Dictionary<string, List<ShoeSerializer.BlendShapeData>>();
			var partskinList = GetPartsSkin();
			foreach (var skin in partskinList)
			{
				var mesh = skin.sharedMesh;
				var bsList = new List<ShoeSerializer.BlendShapeData>();
				for (var i = 0; i < mesh.blendShapeCount; i++)
				{
					var bsName = mesh.GetBlendShapeName(i);
					var bsVal = skin.GetBlendShapeWeight(i);

					if (bsName.StartsWith("Global_"))
					{
						bsList.Add(new ShoeSerializer.BlendShapeData {key = bsName, value = bsVal});
						// Global_ weights are zeroed so they are not baked into the combined mesh;
						// their values are restored after the combine.
						skin.SetBlendShapeWeight(i, 0);
					}
				}

				skin.sharedMesh = skin.sharedMesh;
				tempCacheBS.Add(skin.name, bsList);
			}

			// Parts are combined first, and that mesh is then combined again with every decorator
			// object.
			var combinedPart = UCombineSkinnedMgr.CombineObjsToStaticMesh(GetPartsGo(), false);
			var decoGos = GetPartsDecoGO();
			var finalList = new List<GameObject>();
			finalList.Add(combinedPart);
			finalList.AddRange(decoGos);
			var combinedShoe = UCombineSkinnedMgr.CombineObjsToStaticMesh(finalList, true);

			// The intermediate part mesh is destroyed; only the shoe with decorators is returned.
			Destroy(combinedPart.gameObject);

			GetAllShoePartNotNull().ForEach(x => x.SaveShoeFinished());
			foreach (var skin in partskinList)
			{
				var mesh = skin.sharedMesh;
				var tempbs = tempCacheBS[skin.name];
				for (var i = 0; i < mesh.blendShapeCount; i++)
				{
					var bsName = mesh.GetBlendShapeName(i);
					var bsVal = skin.GetBlendShapeWeight(i);
					if (bsName.StartsWith("Global_"))
					{
						// Restores by shape name. A Global_ shape with no cached entry keeps its
						// current weight.
						var blend = tempbs.Find(x => x.key.Equals(bsName));
						if (blend != null)
						{
							skin.SetBlendShapeWeight(i, blend.value);
						}
					}
				}

				skin.sharedMesh = skin.sharedMesh;
			}

			return combinedShoe;
		}

		public void RefreshAddtiveMorphValue(string morph, float val)
		{
			GetPartsSkin().ForEach(x =>
			{
				// Additive morphs use a "+" prefix: morph "Toe" targets shape "+Toe", and parts
				// without that shape are left unchanged.
				var index = x.sharedMesh.GetBlendShapeIndex("+" + morph);
				if (index != -1)
					x.SetBlendShapeWeight(index, val);
			});
		}

		private List<SkinnedMeshRenderer> GetPartsSkin()
		{
			return parts.Where(x => x.partIns != null).Select(x => x.partIns).ToList();
		}

		public List<GameObject> GetPartsGo()
		{
			return parts.Where(x => x.partIns != null).Select(x => x.partIns.gameObject).ToList();
		}

		public List<ShoePart> GetExsistParts()
		{
			return parts.Where(x => x.partIns != null).ToList();
		}

		private List<GameObject> GetPartsDecoGO()
		{
			var ret = new List<GameObject>();
			foreach (var part in parts) ret.AddRange(part.decoInfo.GetPartsDecoGO());
			return ret;
		}

		public List<Decorator_Mesh> GetPartsDeco()
		{
			var ret = new List<Decorator_Mesh>();
			foreach (var part in parts) ret.AddRange(part.GetAllDeco());
			return ret;
		}

		public List<Decorator_Decal> GetPartsDecal()
		{
			var ret = new List<Decorator_Decal>();
			foreach (var part in parts) ret.AddRange(part.GetAllDecal());
			return ret;
		}

		public ShoePart GetPartByName(string name)
		{
			return parts.Where(x => x.fbxName != null).FirstOrDefault(x => name.RemoveCloneString() == x.fbxName);
		}

		public ShoePart GetPartByEndWith(string name)
		{
			Debug.Log(name.ToYellow());
			// Takes the first config entry whose postfix ends the name, then the first slot whose
			// type name contains that entry's type string.
			var ret = JsonConfigManager.singleton.shoePartConfig.shoeDatas.Find(x => name.EndsWith(x.postfix));
			if (ret == null)
			{
				Debug.LogWarningFormat("ret is null !! {0}  ".ToRed(), name);
				return null;
			}

			return parts.ToList().Find(x => x.GetType().ToString().Contains(ret.type));
		}

		public void AddNewMeshBindData(string partObjName, MeshBlendShapeData md)
		{
			// Replaces any cached or file-loaded data, so later VerifyBindData calls return this
			// data.
			md_cacheMap.AddOrReplace(partObjName, md);
		}

		public void AddNewVirtualBoneData(string partObjName, string data)
		{
			var vbs = LitJson.JsonMapper.ToObject<List<VirtualVertexInfo_Vetex>>(data);
			var cache = new VBSCacheData
			{
				partInsName = partObjName,
				vbsData = vbs
			};
			// As with bind data, this entry replaces whatever VerifyVirtualBoneData had cached
			// under the same name.
			vbs_cacheMap.AddOrReplace(partObjName, cache);
		}

		//// -----------   New Methods ---------------

		//当外部刷鞋时，使用以下方法。
		public void ApplyBlendShapeForFoot(List<ShoeSerializer.BlendShapeData> blendData)
		{
			if (blendData.IsNullOrEmpty())
				return;
			// Uses the first SkinnedMeshRenderer found on this object or its children.
			var partSkin = gameObject.GetComponentInChildren<SkinnedMeshRenderer>();
			var partMesh = partSkin.sharedMesh;
			// Reads exactly the first five entries, so the list needs at least five items.
			for (var i = 0; i < 5; i++)
			{
				var partBlendShapeIndex = partMesh.GetBlendShapeIndex(blendData[i].key);
				partSkin.SetBlendShapeWeight(partBlendShapeIndex, blendData[i].value);
			}

			// Colliders are rebuilt one frame later, after the new weights have been set.
			Observable.TimerFrame(1).Subscribe(a =>
			{
				GetExsistParts().Select(x => x.partIns).Where(x => x != null).ToList().ForEach(x =>
				{
					x.GetComponent<MeshCollider>().sharedMesh = x.GetCurrentMesh();
				});
			});
		}

		public ShoePart GetShoePartByLocalName(string name)
		{
			// Returns the first slot whose LocalName matches, or null.
			return parts.FirstOrDefault(x => x.LocalName == name);
		}
	}
}
