/*
 * Holds one shoe part's runtime state: its skinned mesh instance, its per-sub-mesh material edits
 * kept in a ShoePartInfo, its decorators and decal painters, and cached virtual-bone data. Init or
 * InitPart_Async loads the default model from the part-data asset bundle, and OnChangePartFBX
 * records sub-mesh triangle ranges and swaps in material copies. ChangePart turns a new static
 * model into a skinned mesh on the bones of the skin returned by XuanManager, installs it, tries
 * to build the virtual-bone binding, and then rebuilds decorators and decal painters. Material,
 * texture and color edits change the renderer and also record MaterialData entries in seInfo,
 * which OnApplyMaterials later replays, waiting for remote loads before it completes.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.IO;
using DecoratorCore;
using UniRx;
using LitJson;
using CommonUtility;
using ResourceManager;
using VirtualBoneSystem;

namespace ShoeCore
{
	public class ShoePart
	{
		private SkinnedMeshRenderer _partIns;
		/// <summary>
		/// Setting a non-null instance makes decoInfo refresh its decorators against the new
		/// renderer; setting null only stores it.
		/// </summary>
		public SkinnedMeshRenderer partIns 
		{
			get{
				return _partIns;
			}
			set
			{
				_partIns = value;
				if(_partIns != null)
					decoInfo.RefreshDecorators (_partIns);
			}
		}

		/// <summary>
		/// The shoe object given to Init; SetupNewSkin expects it to carry a Shoe component.
		/// </summary>
		public GameObject Owner;
		public GameObject fbxObj;
		public PartBindBoneData bindBones;
		public ShoePartInfo seInfo; //当前配置信息

		/// <summary>
		/// Running triangle totals per sub-mesh, starting at 0, so entries i and i+1 bound the
		/// triangle range of sub-mesh i; the list is empty until a model has been scanned.
		/// </summary>
		private List<int> subMeshLevels = new List<int> ();
		/// <summary>
		/// Created together with the part, so the partIns setter can use it from the first
		/// assignment.
		/// </summary>
		public DecoratorInfo decoInfo = new DecoratorInfo ();

		public virtual string LocalName
		{
			get{return "部件的中文名";}
		}

		public string fbxName
		{
			get
			{ 
				// Empty when no instance exists; otherwise the renderer object's name passed
				// through RemoveCloneString. ShoePartInfo.resId falls back to this value.
				return partIns != null ? CommonUtility.CommonUtility.RemoveCloneString (partIns.name) : "";
			}
		}

		/// <summary>
		/// 设置对应部件初始数据
		/// </summary>
		public virtual void Init(GameObject shoe)
		{
			// Order matters here: ShoePartInfo must exist before the model is stored and scanned
			// for sub-mesh ranges and materials.
			Owner = shoe;
			seInfo = new ShoePartInfo (this);
			// When no config exists, the loader returns null, fbxObj keeps its earlier value, and
			// OnChangePartFBX returns early on a null model.
			StoreMeshFromFBXObject(LoadDefaultPartResource());
			OnChangePartFBX (fbxObj);
		}

		/// <summary>
		/// 初始化部件资源(异步)
		/// </summary>
		/// <returns>The part async.</returns>
		/// <param name="Shoe">Shoe.</param>
		public virtual System.IObservable<Unit> InitPart_Async(GameObject Shoe)
		{
			Owner = Shoe;
			seInfo = new ShoePartInfo (this);
			// Nothing loads until the result is subscribed; the model is stored and scanned inside
			// the load callback.
			return LoadDefaultPartResource_Async();
		}

		#region PartRes

		/// <summary>
		/// 脱掉当前部件,如果为素体,则无变化
		/// </summary>
		public virtual void TakeOffCurrentPart()
		{
			if (partIns != null)
			{
				// The renderer's object is destroyed, and resId is set to an empty string, which
				// the getter returns as is instead of falling back to fbxName.
				GameObject.Destroy (partIns.gameObject);
				partIns = null;
				seInfo.resId = "";
			}
			ChangePartOver ();
		}

		/// <summary>
		/// 更新鞋子部件模型,并刷新纹理和mesh以及绑定
		/// </summary>
		/// <param name="newPartRes"></param>
		/// <param name="md"></param>
		public virtual void ChangePart(GameObject newPartRes, MeshBlendShapeData md)
		{
			// A null model only logs, leaving the current renderer and decorators as they were.
			if (newPartRes == null)
			{
				Debug.LogFormat("The partObj:{0} is null".ToRed (), GetType ().ToString ());
				return;
			}

			// Sub-mesh ranges and material copies are taken from the static model before it is
			// converted and then destroyed below.
			OnChangePartFBX (newPartRes);

			SkinnedMeshRenderer xiexuanSkin = XuanManager.singleton.GetXiexuanSkin ();
			GameObject skinObj;
			// Produces a skinned copy of the static model against xiexuanSkin through skinObj. The
			// bones and root bone are then copied so the new renderer follows that same skeleton.
			VirtualBoneSystem.AutomaticBindpose.ChangeStaicMeshToSkinMesh (newPartRes, 
				new SkinnedMeshRenderer[]{ xiexuanSkin }, out skinObj);
			SkinnedMeshRenderer newSkin = skinObj.GetComponentInChildren<SkinnedMeshRenderer> ();
			newSkin.bones = xiexuanSkin.bones;
			newSkin.rootBone = xiexuanSkin.rootBone;
			//Blendshape Check
			md.OnGenerateMeshFromData (newSkin);
			SetupNewSkin (newSkin);

			//尝试生成绑定
			GenerateVirtualBoneSystem ();
			// Only the static source object is destroyed; the skinned copy found through skinObj
			// stays as the part's renderer.
			GameObject.Destroy (newPartRes);
			ChangePartOver ();
		}

		protected virtual void SetupNewSkin(SkinnedMeshRenderer newSkin)
		{
			SkinnedMeshRenderer oldSkin = partIns;
			// The previous renderer's object is destroyed before the replacement is assigned.
			if (oldSkin != null)
				GameObject.Destroy (oldSkin.gameObject);
			
			// Assigning through the property also makes decoInfo refresh decorators against the
			// new renderer, before the collider below exists.
			partIns = newSkin;
			MeshCollider collider = newSkin.GetComponent<MeshCollider> ();
			if (collider == null)
				collider = newSkin.gameObject.AddComponent<MeshCollider> ();
			
			// The collider uses the renderer's shared mesh, so hits are tested against the same
			// triangles the sub-mesh ranges describe.
			collider.sharedMesh = newSkin.sharedMesh;
			newSkin.transform.localPosition = Vector3.zero;
			Owner.GetComponent<Shoe> ().SetupPartNewSkin (newSkin);
		}

		public virtual void ChangePartOver()
		{
			// Decorators are reapplied first, then painters are rebuilt from the current
			// materials. With no renderer, GenerateDecalPainters returns and the old painters
			// stay.
			decoInfo.ReDecorator ();
			GenerateDecalPainters ();
		}

		#endregion PartRes

		#region 默认对应部件资源加载

		/// <summary>
		/// 从fbx object储存网格信息
		/// </summary>
		/// <param name="fbxRes"></param>
		protected void StoreMeshFromFBXObject(GameObject fbxRes)
		{
			if (fbxRes == null)
				return;
			// An instance of the asset is stored rather than the asset itself, so the material
			// swap in RefreshSubMaterial acts on the copy.
			fbxObj = GameObject.Instantiate (fbxRes);
		}

		/// <summary>
		/// 加载默认部件资源
		/// </summary>
		protected GameObject LoadDefaultPartResource()
		{
			// The config is looked up by the runtime type, so each subclass resolves its own
			// default resource id.
			JsonConfig.ShoePartData config = JsonConfigManager.singleton.GetShoePartDataByType (GetType ());
			if (config == null)
			{
				Debug.LogFormat ("没有默认部件： {0}", GetType().ToString());
				return null;
			}

			string resId = config.defaultRes;
			string filePath = string.Format ("{0}/ShoeEditor/AssetBundle/ShoePartData.assetbundle", Application.streamingAssetsPath);
			AssetBundle assetbundle = AssetbundleManager.LoadAssetbundle (filePath);
			// The asset name is the config's default resource id, loaded from a fixed bundle path
			// under streamingAssets.
			return assetbundle.LoadAsset<GameObject> (resId);
		}

		protected System.IObservable<Unit> LoadDefaultPartResource_Async()
		{
			return Observable.Create<Unit> (observer =>{
				JsonConfig.ShoePartData config = JsonConfigManager.singleton.GetShoePartDataByType (GetType ());
				// Unlike the synchronous loader, a null default resource id also ends the sequence
				// without loading anything.
				if (config == null || config.defaultRes == null )
				{
					Debug.LogFormat ("没有默认部件： {0}", GetType().ToString());
					observer.OnCompleted ();
					// The observer is handed back as the subscription handle when it is
					// disposable; otherwise an empty disposable is returned.
					return observer as System.IDisposable ?? Disposable.Empty;
				}
				string filePath = string.Format ("{0}/ShoeEditor/AssetBundle/ShoePartData.assetbundle", Application.streamingAssetsPath);
				AssetBundle assetbundle = AssetbundleManager.LoadAssetbundle (filePath);
				// OnCompleted is signalled only after the asset has arrived and been instantiated
				// and scanned, so subscribers can rely on fbxObj being set.
				assetbundle.LoadAssetAsync<GameObject> (config.defaultRes).AsAsyncOperationObservable ().Subscribe(
					request=> {
					StoreMeshFromFBXObject (request.asset as GameObject);
					OnChangePartFBX (fbxObj);
					observer.OnCompleted();
				});
				return observer as System.IDisposable ?? Disposable.Empty;
			});
		}
		#endregion 默认资源加载

		#region 材质与贴图
		/// <summary>
		/// 从fbx 获取材质信息
		/// </summary>
		/// <param name="part"></param>
		private void RefreshSubMeshLevel(GameObject part)
		{
			// The mesh is read from the first MeshFilter found on the model or its children.
			if (part == null || part.GetComponentInChildren<MeshFilter>() == null)
				return;

			subMeshLevels.Clear ();
			Mesh newMesh = part.GetComponentInChildren<MeshFilter> ().sharedMesh;
			int triangleCount = 0;
			subMeshLevels.Add(0);
			for (int i = 0; i < newMesh.subMeshCount; ++i)
			{
				// Each sub-mesh adds its index count divided by 3. Example: index arrays of 30 and
				// 12 entries hold 10 and 4 triangles, giving [0, 10, 14].
				triangleCount += newMesh.GetTriangles (i).Length / 3;
				subMeshLevels.Add (triangleCount);
			}
		}

		/// <summary>
		/// 根据射线交点判断三角面片属于哪个子网格
		/// </summary>
		/// <returns>The sub mesh index.</returns>
		/// <param name="triangleIndex">Triangle index.</param>
		public int FindTriangleBelong(int triangleIndex)
		{
			// An empty list means no model has been scanned, so every index maps to -1.
			if (subMeshLevels.Count == 0)
				return -1;

			for (int i = 0; i < subMeshLevels.Count - 1; ++i)
			{
				// Ranges are half-open. With [0, 10, 14], triangle 9 maps to 0, triangle 10 maps
				// to 1, and 14 or more returns -1.
				if (triangleIndex >= subMeshLevels [i] && triangleIndex < subMeshLevels [i + 1])
					return i;
			}
			return -1;
		}

		private void RefreshSubMaterial(GameObject part)
		{
			if (part == null || part.GetComponentInChildren<MeshRenderer> () == null)
				return;

			// Recorded material edits are cleared whenever a model with a mesh renderer is
			// scanned.
			seInfo.EditMaterialData.Clear ();
			List<Material> mats = new List<Material> ();
			Material[] originMats = part.GetComponentInChildren<MeshRenderer> (true).sharedMaterials;
			foreach (var originMat in originMats) 
			{
				// Each shared material is replaced by its own copy, so later edits on this model
				// do not alter the asset's material.
				var newMat = Material.Instantiate (originMat);
				mats.Add (newMat);
			}
			part.GetComponentInChildren<MeshRenderer> (true).sharedMaterials = mats.ToArray ();
		}

		private void OnChangePartFBX(GameObject part)
		{
			RefreshSubMeshLevel (part);
			RefreshSubMaterial (part);
		}

		/// <summary>
		/// 通过素材id换材质
		/// </summary>
		/// <param name="resId"></param>
		public void ChangeMaterial(Material mat, string resId, int type)
		{
			// The sub-mesh comes from the adapter's current selection rather than from the caller.
			int subIndex = ShoeMaster.singleton.adapter.GetCurrentSelectSubMeshIndex ();
			ChangeMaterial (mat, resId, type, subIndex);
		}

		/// <summary>
		/// 通过素材id换材质
		/// </summary>
		/// <param name="resId"></param>
		private void ChangeMaterial(Material mat, string resId, int type, int subIndex)
		{
			Material[] mats = partIns.sharedMaterials;
			// subIndex must be a valid slot of the renderer's material array. The slot gets a copy
			// of the given material, not the material itself.
			mats [subIndex] = Material.Instantiate(mat);

			//撤销操作数据序列化
			ShoeSerializer.MaterialData revokeData = new ShoeSerializer.MaterialData ();
			revokeData.flag = type;
			revokeData.path = resId;
			revokeData.subMeshIndex = subIndex;
			revokeData.texs = new List<ShoeSerializer.TextureData> ();
			// This record replaces any earlier one for the sub-mesh and starts with an empty
			// texture list, so earlier texture records for that sub-mesh are dropped.
			seInfo.MDAddOrReplace(subIndex, revokeData);

			if (mat.mainTexture != null) 
			{
				// The background is refreshed from the copied material only when the source
				// material has a main texture.
				decoInfo.RefreshBackGround(mats[subIndex], subIndex);
			}
			else
				Debug.Log ("当前材质没有主贴图!");
			
			// Writing the array back is what makes the copy at subIndex take effect on the
			// renderer.
			partIns.materials = mats;
		}

		/// <summary>
		/// 通过素材id换贴图
		/// </summary>
		/// <param name="in_tex"></param>
		/// <param name="resId"></param>
		/// <param name="type">同素材选取方式</param>
		public void ChangeTexture(Texture2D in_tex, string resId, int type)
		{
			int subIndex = ShoeMaster.singleton.adapter.GetCurrentSelectSubMeshIndex ();
			ChangeTexture (in_tex, resId, type, subIndex);
		}

		/// <summary>
		/// 换材质贴图，该函数中自动刷新贴花画笔
		/// </summary>
		/// <param name="in_tex"></param>
		/// <param name="resId"></param>
		/// <param name="type"></param>
		/// <param name="subIndex"></param>
		public void ChangeTexture(Texture2D in_tex, string resId, int type, int subIndex)
		{
			Material[] mats = partIns.sharedMaterials;
			var mat = mats [subIndex];
			Texture oldTex = mat.mainTexture;

			// The click-detection background is refreshed with the new texture before the material
			// changes.
			RefreshBackGround (in_tex, subIndex);

			// The material taken from sharedMaterials is changed in place, so every renderer using
			// that same material instance shows the new texture.
			mat.mainTexture = in_tex;
			mats [subIndex] = mat;
			partIns.materials = mats;

			//撤销操作数据序列化
			seInfo.MDAddTexData(subIndex, new ShoeSerializer.TextureData(){ key = "_MainTex", flag = type, path = resId});
		}

		/// <summary>
		/// 重构材质数据,重构顺序不能错,先setMaterial 再setTexture
		/// </summary>
		/// <param name="matDatas"></param>
		public System.IObservable<Unit> OnApplyMaterials(List<ShoeSerializer.MaterialData> matDatas)
		{
			return Observable.CreateSafe<Unit> (observer => {
				List<Subject<Unit>> taskSubjects = new List<Subject<Unit>>();
				List<System.IObservable<object>> taskObservers = new List<System.IObservable<object>>();
				if (CommonUtility.CommonUtility.IsNullOrEmpty (matDatas)) 
				{
					Debug.Log ("Not Change The Material");
					observer.OnCompleted();
					return observer as System.IDisposable ?? Disposable.Empty;
				}

				// Entries are replayed in list order. Local assets apply at once, while remote
				// ones only add subjects here and finish later.
				foreach (var matData in matDatas) 
				{
					LoadMaterialData(matData, ref taskSubjects);
				}
				// The passed list becomes seInfo's record by reference, not as a copy.
				seInfo.EditMaterialData = matDatas;
				if(taskSubjects.Count == 0)
				{
					observer.OnCompleted();
				}
				else
				{
					// WhenAll completes once every pending subject has completed. The outer
					// observer is completed first, then the subjects are disposed.
					Observable.WhenAll(taskSubjects.ToArray()).Subscribe(_ => {}, () =>{
						observer.OnCompleted();
						for(int i = taskSubjects.Count - 1; i >= 0; --i)
							taskSubjects[i].Dispose();
					});
				}

				return observer as System.IDisposable ?? Disposable.Empty;
			});
		}

		/// <summary>
		/// flag selects the source. 0 means a local asset found by name, and 1 or 2 means a
		/// resource fetched through NDR_CategoryUtility. Any other value applies only the color.
		/// </summary>
		private void LoadMaterialData(ShoeSerializer.MaterialData matData, ref List<Subject<Unit>> taskSubjects)
		{
			//Material Load
			if (matData.flag == 0) 
			{
				// A null path skips the material swap but still replays the textures and color for
				// that sub-mesh.
				if(matData.path != null)
					ChangeMaterial (
						ShoeEditorUtility.FindGameObjectByName(matData.path) as Material, matData.path, matData.flag, matData.subMeshIndex);
				
				if(!CommonUtility.CommonUtility.IsNullOrEmpty(matData.texs))
				{
					foreach(var texData in matData.texs)
						LoadTextureData (texData, matData, ref taskSubjects);
				}
			}
			else if (matData.flag == 1 || matData.flag == 2) 
			{
				Subject<Unit> subObserverMat = new Subject<Unit> ();
				// The subject is added before the request starts, so OnApplyMaterials waits for
				// it. It completes only after the material and any remote textures are applied.
				taskSubjects.Add (subObserverMat);
				// For remote materials, the textures and colour are applied once the material has
				// arrived.
				NDR_CategoryUtility.GetOneResByResId(matData.path, LoaderResType.Material).Subscribe(
					asset => {
						ChangeMaterial (asset as Material, matData.path, matData.flag, matData.subMeshIndex);
						// Remote textures are tracked in their own list, which gates this
						// material's subject rather than the outer WhenAll.
						List<Subject<Unit>> texSubjects = new List<Subject<Unit>> ();
						if(!CommonUtility.CommonUtility.IsNullOrEmpty(matData.texs))
						{
							foreach(var texData in matData.texs)
								LoadTextureData(texData, matData, ref texSubjects);
						}
						// White counts as no color change and is skipped, both here and in the
						// local path below.
						if (!matData.color.Equals (Color.white))
							ChangeColor (matData.color, matData.subMeshIndex);
						// With no pending texture, the material's subject completes immediately;
						// otherwise it completes after all of them have.
						if (texSubjects.Count == 0)
							subObserverMat.OnCompleted ();
						else
							Observable.WhenAll(texSubjects.ToArray()).Subscribe(_ => {}, () => subObserverMat.OnCompleted ());
				});
				// Returning here keeps the color step below from running before the remote
				// material exists.
				return;
			}
			//color edit

			if (!matData.color.Equals (Color.white)) 
			{
				ChangeColor (matData.color, matData.subMeshIndex);
			}
		}

		/// <summary>
		/// Textures with flag 0 are applied at once from a local lookup. Any other flag adds a
		/// subject that completes after the remote texture has been applied.
		/// </summary>
		private void LoadTextureData(ShoeSerializer.TextureData texData, ShoeSerializer.MaterialData OwnerMat, ref List<Subject<Unit>> taskObservers)
		{
			//素材包
			if (texData.flag == 0)
				ApplyTexture ((ShoeEditorUtility.FindGameObjectByName (texData.path) as Texture2D), texData.key, 
					OwnerMat.subMeshIndex, texData.path, texData.flag);
			else 
			{
				Subject<Unit> subObserverTex = new Subject<Unit>();
				taskObservers.Add (subObserverTex);
				NDR_CategoryUtility.GetOneResByResId(texData.path, LoaderResType.Texture2D).Subscribe(
					asset => {
						ApplyTexture (asset as Texture2D, texData.key, OwnerMat.subMeshIndex, texData.path, texData.flag);
						subObserverTex.OnCompleted();
					});
			}
		}

		private void ApplyTexture(Texture2D in_tex, string key, int subIndex, string resId, int type)
		{
			ChangeTexture (in_tex, resId, type, subIndex);
		}

		/// <summary>
		/// 应用鞋子表情动作数据
		/// </summary>
		/// <param name="blendDatas"></param>
		public void ApplyBlendShape(List<ShoeSerializer.BlendShapeData> blendDatas)
		{
			if (partIns == null) 
			{
				Debug.Log ("even the skin is not exist!");
				return; 
			}

			if (CommonUtility.CommonUtility.IsNullOrEmpty (blendDatas))
				return;
			
			partIns.sharedMesh = partIns.sharedMesh; //原始数据丢失,先重新赋初始值
			//Get the Shape Index
			blendDatas.ToList().ForEach (x => {
				int index = partIns.sharedMesh.GetBlendShapeIndex (x.key);
				if(index != -1)
					partIns.SetBlendShapeWeight(index, x.value);
				else
					Debug.LogFormat("当前鞋子不存在此通道：{0}".ToYellow(), x.key);
			});
			return;
		}

		/// <summary>
		/// 撤销操作
		/// </summary>
		/// <returns>The Material data by sub index.</returns>
		/// <param name="index">Index.</param>
		public ShoeSerializer.MaterialData GetMaterialDataBySubIndex(int index)
		{
			return seInfo.GetMaterialDataBySubIndex (index);
		}

		public void AddNewMaterialData(ShoeSerializer.MaterialData newMaterialData)
		{
			CommonUtility.CommonUtility.AddIfNotExsit (seInfo.EditMaterialData, newMaterialData);
		}

		#endregion

		/// <summary>
		/// 设置一个贴花或者饰品
		/// </summary>
		public Decorator CreateDecorator(Decorator_Type type, GameObject DecoObj, Vector3 position, Vector3 normal, int subIndex = 0)
		{
			Decorator decorator;
			if(type == Decorator_Type.DECAL)
			{
				// Only decals get the painter for subIndex, so decalPainters must already hold
				// that key, as filled by GenerateDecalPainters.
				decorator = DecoratorFactory.CreateDecorator (type, DecoObj, position, normal, 
					partIns.GetComponentInChildren<SkinnedMeshRenderer>(), decoInfo.decalPainters[subIndex]);
			}
			else
			{
				decorator = DecoratorFactory.CreateDecorator (type, DecoObj, position, normal, 
					partIns.GetComponentInChildren<SkinnedMeshRenderer>(), null);
			}

			// A null result from the factory is returned without being recorded in decoInfo.
			if(decorator != null)
				decoInfo.AddDecorator(decorator, subIndex);					
			return decorator;
		}

		/// <summary>
		/// 删除饰品
		/// </summary>
		public void RemoveDecorator(Decorator deco)
		{
			// Failure is reported only through the bool result, which is logged here; nothing is
			// thrown.
			if (!decoInfo.RemoveDecorator (deco)) 
			{
				Debug.LogError ("移除饰品错误：" + LocalName + "不存在饰品" + deco);
			}
		}

		/// <summary>
		/// 增加饰品
		/// </summary>
		public void AddDecorator(Decorator deco, int subIndex)
		{
			if (!decoInfo.AddDecorator (deco, subIndex)) 
			{
				Debug.LogError ("添加饰品错误：" + LocalName + "已存在饰品" + deco);
			}
		}

		/// <summary>
		/// 刷新贴花画笔
		/// </summary>
		public void GenerateDecalPainters()
		{
			if (partIns == null)
				return;
			var mats = partIns.materials;
			// Painters are rebuilt from scratch with one per material slot, keyed 0 to n-1.
			// Reading materials gives the renderer's own material instances.
			decoInfo.decalPainters.Clear ();
			for(int i = 0; i < mats.Length; ++i)
			{
				var decalPainter = new DecoratorCore.DecalPainter (mats [i]);
				decoInfo.decalPainters.Add (i, decalPainter);
			}

			decoInfo.RefreshDecalPainter ();
		}

		public List<Decorator_Mesh> GetAllDeco()
		{
			return decoInfo.GetPartDeco();
		}

		public List<Decorator_Decal> GetAllDecal()
		{
			return decoInfo.GetPartDecal();
		}

		public void ReDecorateAllDeco()
		{
			decoInfo.ReDecorator ();
		}

		#region VBSDATA
		/// <summary>
		/// 缓存鞋子的虚拟骨骼系统,以防止技能之间VBS无法传递
		/// </summary>
		/// <param name="data"></param>
		public void CacheVirtualBoneSystem(VBSCacheData data)
		{
			// GenerateVirtualBoneSystem reuses the cached data only while its partInsName matches
			// the current renderer name.
			_vbsdata = data;
		}

		/// <summary>
		/// 缓存当前鞋子的虚拟骨骼信息
		/// </summary>
		/// <param name="in_partInsName"></param>
		/// <param name="vbsdata_str"></param>
		public void CacheVirtualBoneSystem(string in_partInsName, string vbsdata_str)
		{
			// The JSON string is parsed into the vertex list with LitJson; the part name is stored
			// as given.
			var vbsdata = JsonMapper.ToObject<List<VirtualBoneSystem.VirtualVertexInfo_Vetex>>(vbsdata_str);
			_vbsdata = new VBSCacheData (){ partInsName = in_partInsName, vbsData = vbsdata };
		}

		private VBSCacheData _vbsdata = null;

		/// <summary>
		/// 获取鞋子虚拟骨骼资源
		/// </summary>
		/// <returns></returns>
		private VBSCacheData LoadDefaultVBSDataLocal()
		{
			string partName = CommonUtility.CommonUtility.RemoveCloneString (partIns.name);
			// The file read is streamingAssets/ShoeEditor/BindDatas/partName/partName followed by
			// VirtualBoneSystemData.json.
			string folderPath = string.Format("{0}{1}/{2}",
				Application.streamingAssetsPath, 
				@"/ShoeEditor/BindDatas", 
				partName);
			// A missing folder or file returns null, which callers treat as no bind data.
			if (!Directory.Exists (folderPath))
				return null;
			string filePath = string.Format ("{0}/{1}{2}", folderPath, partName, "VirtualBoneSystemData.json");
			if (!File.Exists (filePath))
				return null;
			string jsonStr = File.ReadAllText (filePath);
			var vbsdata = JsonMapper.ToObject<List<VirtualBoneSystem.VirtualVertexInfo_Vetex>> (jsonStr);
			return new VBSCacheData () { partInsName = partName, vbsData = vbsdata };
		}

		/// <summary>
		/// 创建绑定
		/// </summary>
		public void GenerateVirtualBoneSystem()
		{
			if (partIns == null) 
			{
				Debug.LogFormat ("The Part{0} has no PartIns for now!", GetType().ToString());
				return;
			}
			if (partIns.GetComponent<VirtualBoneSystem.VirtualSkin> () != null) 
			{
				Debug.Log ("Part Ins is already A VirutalSkin");
				return;
			}

			// With nothing cached, the local file is tried; if it is missing too, the part stays
			// unbound.
			if (_vbsdata == null)
			{
				_vbsdata = LoadDefaultVBSDataLocal ();
				if (_vbsdata == null)
				{
					Debug.LogFormat("The Part{0} has no VBS Data!", partIns.name.RemoveCloneString());
					return;
				}
			}
			SkinnedMeshRenderer xiexuanSkin = XuanManager.singleton.GetXiexuanSkin ();
			// Cached data recorded under another part name is replaced by the current renderer's
			// local file, which may itself be missing.
			if (_vbsdata.partInsName != partIns.name.RemoveCloneString ())
				_vbsdata = LoadDefaultVBSDataLocal ();
			if (_vbsdata == null)
			{
				Debug.LogFormat("该鞋子部件名无虚拟骨骼信息 部件名：{0}".ToBlue(), CommonUtility.CommonUtility.RemoveCloneString(partIns.name));
				return;
			}
			
			// The vertex data binds partIns to the object of xiexuanSkin, the same skin whose
			// bones ChangePart copies.
			VirtualBoneSystem.VirtualBone.DeSerializeVirtualVertex(
				_vbsdata.vbsData, partIns.gameObject, xiexuanSkin.gameObject);
		}


		#endregion VBSDATA

		/// <summary>
		/// 通过主贴图重新刷新绘制贴花所需的材质
		/// </summary>
		/// <param name="tex"></param>
		/// <param name="subIndex"></param>
		public void RefreshMainTextureByT2D(Texture2D tex, int subIndex)
		{
			// Sets the texture on the renderer's material instances only; seInfo records and the
			// background are not updated.
			partIns.materials [subIndex].mainTexture = tex;
		}

		/// <summary>
		/// 刷新点击识别背景贴图
		/// </summary>
		/// <param name="tex">Tex.</param>
		/// <param name="subIndex">Sub index.</param>
		private void RefreshBackGround(Texture2D tex, int subIndex)
		{
			decoInfo.RefreshBackGround (tex, subIndex);
		}

		/// <summary>
		/// 载入全局blendshape
		/// </summary>
		/// <param name="globalBS">Global BS.</param>
		public void ApplyGlobalBlendShape(ShoeSerializer.BlendShapeData[] globalBS)
		{
			if (partIns == null)
				return;
			
			if (globalBS == null || globalBS.Length == 0)
				return;

			partIns.sharedMesh = partIns.sharedMesh; //原始数据丢失,先重新赋初始值
			//Get the Shape Index
			foreach(var bs in globalBS)
			{
				// Each entry is logged before lookup. Missing channels are logged and skipped, as
				// in ApplyBlendShape.
				Debug.LogFormat ("The Global BlendShapeName{0}, value{1}", bs.key, bs.value);
				int index = partIns.sharedMesh.GetBlendShapeIndex (bs.key);
				if(index != -1)
					partIns.SetBlendShapeWeight(index, bs.value);
				else
					Debug.LogFormat("鞋子部件不存在此通道：{0}", bs.key);
			}
			return;
		}

		/// <summary>
		/// 变色
		/// </summary>
		/// <param name="color">Color.</param>
		public void ChangeColor(Color color)
		{
			int subIndex = ShoeMaster.singleton.adapter.GetCurrentSelectSubMeshIndex ();
			ChangeColor (color, subIndex);
		}

		/// <summary>
		/// 变色
		/// </summary>
		/// <param name="color">Color.</param>
		/// <param name="subIndex">Sub index.</param>
		private void ChangeColor(Color color, int subIndex)
		{
			// The shared material at subIndex is recolored in place. subIndex must exist both in
			// the material array and in decalPainters.
			Material[] mats = partIns.sharedMaterials;
			var mat = mats [subIndex];

			Texture oldTex = mat.mainTexture;
			mat.SetColor ("_Color", color);

			mats [subIndex] = mat;
			// The painter for the slot is refreshed with the recolored material so decal drawing
			// uses the new color.
			decoInfo.decalPainters [subIndex].JustRefreshMaterial (mat);

			// With no prior record, a new one is created with the index, an empty texture list and
			// the color. On replay it then takes the local path with a null path, so only the
			// color is reapplied.
			ShoeSerializer.MaterialData oldMatData = GetMaterialDataBySubIndex (subIndex);
			if (oldMatData == null) {
				oldMatData = CreateEmptyMatData (subIndex);
				oldMatData.color = color;
				AddNewMaterialData (oldMatData);
			} else {
				oldMatData.color = color;
			}
		}

		private ShoeSerializer.MaterialData CreateEmptyMatData(int subIndex)
		{
			ShoeSerializer.MaterialData matData = new ShoeSerializer.MaterialData ();
			matData.subMeshIndex = subIndex;
			matData.texs = new List<ShoeSerializer.TextureData> ();
			return matData;
		}

		/// <summary>
		/// 保存鞋子以后
		/// </summary>
		public void SaveShoeFinished()
		{
			// Each painter is refreshed with the shared material at its own slot key.
			var mats = partIns.sharedMaterials;
			CommonUtility.CommonUtility.ForEach (decoInfo.decalPainters, (subIndex, decalpainter) => decalpainter.JustRefreshMaterial (mats [subIndex]));
		}

	}

	/// <summary>
	/// 部件当前设置
	/// </summary>
	public class ShoePartInfo
	{
		/// <summary>
		/// 排序
		/// </summary>
		public int type;
		/// <summary>
		/// The owning part, whose fbxName supplies resId until a value is set.
		/// </summary>
		private ShoePart owner;

		public List<ShoeSerializer.MaterialData> EditMaterialData = new List<ShoeSerializer.MaterialData>();

		/// <summary>
		/// 当前素材资源
		/// </summary>
		private string _resId = null;
		public string resId
		{ 
			get
			{ 
				// Only a null backing value falls back to the owner's fbxName; an empty string is
				// returned as is.
				return _resId == null? owner.fbxName : _resId; 
			}
			set
			{ 
				_resId = value; 
			}
		}

		public ShoePartInfo(ShoePart owner)
		{
			this.owner = owner;
		}

		/// <summary>
		/// 保存材质撤销操作信息
		/// </summary>
		/// <param name="subIndex"></param>
		/// <param name="newMatData"></param>
		public void MDAddOrReplace(int subIndex, ShoeSerializer.MaterialData newMatData)
		{
			// An existing record for the sub-mesh is replaced in place and keeps its position in
			// the list; otherwise the new one is appended.
			var editMatData = EditMaterialData.Find (x => x.subMeshIndex == subIndex);
			if (editMatData == null)
				EditMaterialData.Add (newMatData);
			else
				EditMaterialData [EditMaterialData.IndexOf (editMatData)] = newMatData;
			
		}

		/// <summary>
		/// 保存材质的贴图信息撤销操作
		/// </summary>
		/// <param name="subIndex"></param>
		/// <param name="texData"></param>
		public void MDAddTexData(int subIndex, ShoeSerializer.TextureData texData)
		{
			var editMatData = EditMaterialData.Find (x => x.subMeshIndex == subIndex);
			if(editMatData == null)
			{
				// A texture for a sub-mesh with no record creates a bare record holding only the
				// index and an empty texture list.
				editMatData = new ShoeSerializer.MaterialData ();
				editMatData.subMeshIndex = subIndex;
				editMatData.texs = new List<ShoeSerializer.TextureData> ();
				EditMaterialData.Add (editMatData);
			}
			// Texture entries are unique by key within a record. An existing entry for the key is
			// removed and the new one appended at the end.
			var texdata = editMatData.texs.Find (x => x.key == texData.key);
			if (texdata != null)
				editMatData.texs.Remove (texdata);
			editMatData.texs.Add (texData);

		}

		/// <summary>
		/// 撤销操作
		/// </summary>
		/// <returns>The Material data by sub index.</returns>
		/// <param name="index">Index.</param>
		public ShoeSerializer.MaterialData GetMaterialDataBySubIndex(int index)
		{
			return EditMaterialData.Find (x => x.subMeshIndex == index);
		}

		public void SetData(int type, string resId)
		{
			this.type = type;
			// resId is set through the property, so passing null restores the fallback to fbxName.
			this.resId = resId;
		}
	}

	/// <summary>
	/// 部件虚拟骨骼缓存数据
	/// </summary>
	public class VBSCacheData
	{
		/// <summary>
		/// Compared with the renderer name after RemoveCloneString to decide whether the cached
		/// data still applies.
		/// </summary>
		public string partInsName;
		public List<VirtualBoneSystem.VirtualVertexInfo_Vetex> vbsData;
	}

}
