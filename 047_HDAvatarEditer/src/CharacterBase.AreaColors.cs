using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using UniRx;
using System.Xml.Serialization;
using CommonUtility;

#if UNITY_EDITOR
#endif

namespace HDAvatarEditer
{
	public partial class CharacterBase : MonoBehaviour
	{

		//通过部位，换色区域下标，更换颜色ID 来修改颜色
		//换色区域id 所在材质，遮罩图
		private void ChangeAreaPaint(string PartName, int ID, Color areaColor, Action<string> callback, int MatIndex = -1)
		{

			int finalID = MatIndex;
			ColorRangeInfo curColorInfo = null;

			LoadBodyPartResult? bodypartinfo = Data.BodyPartDatas.GetData(PartName);

			if (bodypartinfo == null || !bodypartinfo.HasValue)
			{

				Debug.LogWarningFormat("the BodyPartData is null!!! {0} ", PartName);
				callback(string.Format("the BodyPartData is null!!! {0} ", PartName));
				return;
			}

			if (MatIndex == -1)
			{
				//查询该id属于那个材质
				finalID = GetAreaColorID(PartName, ID, out curColorInfo);
			}
			else
			{

				curColorInfo = bodypartinfo.Value.colorInfos.Where(a => a.MatIndex == MatIndex).Select(x => x).ToList().FirstOrDefault();

				finalID = ID;
			}

			if (curColorInfo == null)
			{
				Debug.LogWarningFormat("the CurColorInfo is null!!! {0}", PartName);
				callback(string.Format("the CurColorInfo is null!!! {0}", PartName));
				return;
			}

			int findindex = curColorInfo.maskInfo.MaskInfolist.FindIndex(m => m.id == finalID);

			if (findindex == -1)
			{
				Debug.LogWarningFormat("传入的区域ID不存在！！ 请检查 ！PartName {0} ID ：{1} ", PartName, ID);
				callback(string.Format("传入的区域ID不存在！！ 请检查 ！PartName {0} ID ：{1} ", PartName, ID));
				return;
			}

			Texture finaltex = null;

			List<AreaIDColorInfo> PaintAreaInfo = null;

			int rolePartindex = CharacterSerializedata.RoleParts.FindIndex(p => p.type == PartName);
			if (rolePartindex == -1)
			{
				Debug.LogWarningFormat("传入的部件不存在！！ 请检查 ！PartName {0} ID ：{1} ", PartName, ID);
				callback(string.Format("传入的部件不存在！！ 请检查 ！PartName {0} ID ：{1} ", PartName, ID));
				return;
			}

			var rolePart = CharacterSerializedata.RoleParts[rolePartindex];

			//获取该材质之前的染色数据
			PaintAreaInfo = rolePart.GetRoleAreaInfo(curColorInfo.MatIndex);

			List<AreaIDColorInfo> AreaIDInfos = new List<AreaIDColorInfo>();

			if (PaintAreaInfo != null)
			{
				CombineList(ref AreaIDInfos, PaintAreaInfo);
			}

			var maskinfo = curColorInfo.maskInfo.MaskInfolist.Where(m => m.id == finalID).Select(x => x).ToList().FirstOrDefault();

			UnityEngine.Color areaColorValue = maskinfo.color;

			AreaIDColorInfo colorInfo = new AreaIDColorInfo(finalID, areaColor, areaColorValue);

			List<AreaIDColorInfo> finalColorInfo = new List<AreaIDColorInfo>();

			finalColorInfo.Add(colorInfo);

			CombineList(ref AreaIDInfos, finalColorInfo);

			//设置进部位所对应换色区域
			rolePart.SetRoleMatColorInfos(curColorInfo.MatIndex, AreaIDInfos);

			CharacterSerializedata.RoleParts[rolePartindex] = rolePart;

			AreaPaint areapaint = new AreaPaint(curColorInfo.maskInfo.MaskAreaCount, true);
			//换色遮罩图换色
			finaltex = areapaint.PaintArea(curColorInfo.mainTex, curColorInfo.colorMask, AreaIDInfos);

			//设置
			if (finaltex == null)
			{
				finaltex = curColorInfo.mainTex;
			}
			SetAreaColorTexToMat(PartName, curColorInfo.MatIndex, finaltex, callback);
		}

		private void SetAreaColorTexToMat(string PartName, int MatIndex, Texture finaltex, Action<string> callback)
		{

			if (finaltex == null)
			{
				Debug.LogWarningFormat("[SetAreaColorTexToMat] finaltex ! return ! PartName {0}", PartName);

				if (callback == null) return;

				callback(string.Format("[SetAreaColorTexToMat] finaltex ! return ! PartName {0}", PartName));

				return;
			}

			RolePartObj? info = AvatarRole.ModelsInBody.Find(p => p.PartName.Equals(PartName, StringComparison.Ordinal));

			if (info == null || info.Value.model == null)
			{
				Debug.LogWarningFormat("the partmodel is null!!!");
				if (callback == null) return;

				callback(string.Format("the partmodel is null!!!"));
				return;
			}

			var skin = info.Value.model.GetComponentInChildren<SkinnedMeshRenderer>();

			if (skin == null)
			{
				Debug.LogWarningFormat("[SetAreaColorTexToMat] skin is null ! return ! PartName {0}", PartName);

				if (callback == null) return;

				callback(string.Format("[SetAreaColorTexToMat] skin is null ! return ! PartName {0}", PartName));
				return;
			}

			var mats = skin.sharedMaterials;

			if (mats == null || mats.Length == 0)
			{
				Debug.LogWarningFormat("[SetAreaColorTexToMat] sharedMaterials is null ! return ! PartName {0}", PartName);

				if (callback == null) return;

				callback(string.Format("[SetAreaColorTexToMat] sharedMaterials is null ! return ! PartName {0}", PartName));
				return;
			}

			Material[] copymats = new Material[mats.Length];

			for (int i = 0; i < mats.Length; i++)
			{
				if (i != MatIndex)
					copymats[i] = mats[i];
			}

			Material curmat = mats[MatIndex];
			curmat.name = mats[MatIndex].name;

			var texname = "_MainTex";
			if (curmat.HasProperty(texname) && curmat.GetTexture(texname) != null)
			{
				Texture curtex = curmat.GetTexture(texname);
				finaltex.name = curtex.name;
				curmat.SetTexture(texname, finaltex);

				//销毁临时创建的材质
				if (curtex.GetType() == typeof(RenderTexture))
					GameObject.Destroy(curtex);
				//end销毁临时创建的材质
			}

			copymats[MatIndex] = curmat;

			skin.sharedMaterials = copymats.ToArray();

			if (callback == null) return;

			callback(null);

		}

		//重置部位的所有染色区域
		public void ResetAreaColor(string PartName, Action<string> callback)
		{
			Debug.LogWarningFormat("ResetAreaColor!!! {0} ", PartName);

			LoadBodyPartResult? bodypartinfo = Data.BodyPartDatas.GetData(PartName);

			if (bodypartinfo == null || !bodypartinfo.HasValue)
			{

				Debug.LogWarningFormat("the BodyPartData is null!!! {0} ", PartName);
				callback(string.Format("the BodyPartData is null!!! {0} ", PartName));
				return;
			}

			List<ColorRangeInfo> info = bodypartinfo.Value.colorInfos;

			if (info == null)
			{
				Debug.LogWarningFormat("the ColorRangeInfo is null!!!{0} ", PartName);
				callback(string.Format("the ColorRangeInfo is null!!!{0} ", PartName));
				return;
			}

			int rolePartindex = CharacterSerializedata.RoleParts.FindIndex(p => p.type.Equals(PartName, StringComparison.Ordinal));
			if (rolePartindex == -1)
			{
				Debug.LogWarningFormat("传入的部件不存在！！ 请检查 ！PartName {0}", PartName);
				callback(string.Format("传入的部件不存在！！ 请检查 ！PartName {0} ", PartName));
				return;
			}

			var rolePart = CharacterSerializedata.RoleParts[rolePartindex];

			//清除该部位的所有染色数据
			rolePart.ClearColorData();

			CharacterSerializedata.RoleParts[rolePartindex] = rolePart;
			//end 清除数据

			//恢复部位的
			for (int i = 0; i < info.Count; i++)
			{
				Texture finaltex = null;
				ColorRangeInfo colorMaskInfo =info[i];

				if (colorMaskInfo == null)
				{
					Debug.LogWarningFormat("the CurColorInfo is null!!! {0}", PartName);
					continue;
				}

				finaltex = colorMaskInfo.mainTex;

				SetAreaColorTexToMat(PartName, colorMaskInfo.MatIndex, finaltex, (err) =>
				{
					if (!err.IsNullOrEmpty())
						Debug.LogWarningFormat("设置换色贴图 {0} 失败 MatIndex {1} ", PartName, colorMaskInfo.MatIndex);
				});
			}

			if (callback == null) return;
			callback(null);
		}

		//查询区域切换关系
		private int GetAreaColorID(string PartName, int ID, out ColorRangeInfo curColorInfo)
		{
			curColorInfo = null;
			int finalID = -1;

			LoadBodyPartResult? bodypartinfo = Data.BodyPartDatas.GetData(PartName);

			if (bodypartinfo == null || !bodypartinfo.HasValue)
			{
				Debug.LogWarningFormat("the BodyPartData is null!!! {0} ID {1} retun id = 0", PartName, ID);
				return ID;
			}

			List<ColorRangeInfo> info = bodypartinfo.Value.colorInfos;

			if (info == null || info.Count == 0)
			{
				Debug.LogWarningFormat("the ColorRangeInfo is null!!!{0} ID {1} retun id = 0", PartName, ID);
				return ID;
			}

			if (ID <= info[0].maskInfo.MaskAreaCount - 1)
			{
				curColorInfo = info[0];
				return ID;
			}

			int sum = 0;
			int getMaskIndex = 0;
			int sum2 = 0;

			for (int i = 0; i < info.Count; i++)
			{

				ColorRangeInfo curinfo = info[i];

				if (curinfo.maskInfo.MaskInfolist != null)
				{
					sum += curinfo.maskInfo.MaskAreaCount;

					if (ID > (sum - 1))
					{
						getMaskIndex = i + 1; sum2 += curinfo.maskInfo.MaskAreaCount;
					}
				}
			}

			if (getMaskIndex <= info.Count - 1)
			{

				curColorInfo = info[getMaskIndex];
				finalID = Mathf.Abs(ID - sum2);
			}
			else
				Debug.LogWarningFormat("传入的区域id不存在！请检查！{0} ".ToRed(), ID);

			return finalID;

		}


		private void CombineList(ref List<AreaIDColorInfo> sList, List<AreaIDColorInfo> dList)
		{
			if (sList.Count == 0)
			{
				sList.AddRange(dList);
				return;
			}

			sList.RemoveAll(s => dList.Exists(d => d.ID == s.ID));

			sList.AddRange(dList);
		}

		//获取换色区域数据
		public RoleMatColorInfo? GetMatAreaColorInfo(string style, string PartName, int matIndex)
		{

			var infos = CharacterSerializedata.GetRoleMatColorInfos(style, PartName);
			var info = infos?.Where(m => m.MatIndex == matIndex).Select(x => x).ToList().FirstOrDefault();

			return info;
		}

		//获取部位染色数据（染色遮罩编号，该遮罩所染色区域）
		public Dictionary<int, List<AreaIDColorInfo>> GetRolePartColorInfos(string PartName)
		{

			int rolePartindex = CharacterSerializedata.RoleParts.FindIndex(p => p.type.Equals(PartName, StringComparison.Ordinal));
			if (rolePartindex == -1)
			{
				Debug.LogWarningFormat("传入的部件不存在！！ 请检查 ！PartName {0} ", PartName);
				return null;
			}

			RolePartInfo? rolePart = CharacterSerializedata.RoleParts[rolePartindex];

			if (rolePart == null) return null;

			var rolePartData = rolePart.Value.ModifyColorDatas;

			return rolePartData;
		}


		#region 服装染色
		//PartNames为穿在身上的服装部位集合 （eg：上衣有两个颜色1，2）
		public void GetColorIDInfosByPartNames(List<string> PartNames, Action<List<PartColorMaskInfo>> callback)
		{
			List<PartColorMaskInfo> ColorIdInfos = new List<PartColorMaskInfo>();

			GetClothChangeColor(PartNames, (maskids) =>
			{
				if (maskids == null)
				{
					Debug.LogWarningFormat("下载服装遮罩图失败！");
					callback?.Invoke(null);
				}
				else
					callback?.Invoke(maskids);
			}
			);

		}
		//下载服装换色图片 materialIndex 该服装部位在父物体下排序 单个：0 两个：上0下1

		private void DownLoadClothChangeColor(List<string> PartNames, Action<string> finished)
		{
			List<IObservable<string>> tasks = new List<IObservable<string>>();

			PartNames.ForEach(pname => tasks.Add(DownLoadColorMaskTexByPartName(pname)));

			tasks.WhenAll().Subscribe((a) =>
			{
				string result = null;

				if (a != null && a.Length != 0)
				{
					for (int i = 0; i < a.Length; i++)
						result += a[i];
				}

				finished(result);
			});

		}

		public void GetClothChangeColor(List<string> PartNames, Action<List<PartColorMaskInfo>> finished)
		{
			List<IObservable<string>> tasks = new List<IObservable<string>>();

			PartNames.ForEach(pname => tasks.Add(DownLoadColorMaskTexByPartName(pname)));

			tasks.WhenAll().Subscribe((_) =>

			{
				List<PartColorMaskInfo> ColorIdInfos = GetColorIDInfos(PartNames);

				finished(ColorIdInfos);
			}, (ex) => finished(null));


		}

		//获得换色id
		private List<PartColorMaskInfo> GetColorIDInfos(List<string> PartNames)
		{

			List<PartColorMaskInfo> ColorIdInfos = new List<PartColorMaskInfo>();

			foreach (string partname in PartNames)
			{
				LoadBodyPartResult? bodypartinfo = Data.BodyPartDatas.GetData(partname);

				if (bodypartinfo == null || !bodypartinfo.HasValue) continue;

				var bodypartinfo_value = bodypartinfo.Value;

				if (bodypartinfo_value.colorInfos == null) continue;


				PartColorMaskInfo colorIdinfo = default(PartColorMaskInfo);
				colorIdinfo.PartName = partname;

				List<int> ColorIds = new List<int>();

				int sum = 0;

				for (int i = 0; i < bodypartinfo_value.colorInfos.Count; i++)
				{
					var colInfo = bodypartinfo_value.colorInfos[i];

					if (colInfo == null) continue;

					if (colInfo.maskInfo.MaskInfolist == null || colInfo.maskInfo.MaskInfolist.Count == 0)
						continue;

					var listIds = colInfo.maskInfo.MaskInfolist?.Select(m => m.id).ToList();

					if (listIds == null && listIds.Count == 0)
						continue;

					for (int m = 0; m < listIds.Count; m++)
					{
						int realId = listIds[m] + sum;

						ColorIds.Add(realId);
					}

					sum += listIds.Count;

				}

				colorIdinfo.maskIds = ColorIds;

				ColorIdInfos.Add(colorIdinfo);
			}

			return ColorIdInfos;

		}

		private IObservable<string> DownLoadColorMaskTexByPartName(string PartName)
		{
			ResId[] resids;
			//将该物体部分下所有shader上所需遮罩图放进一个集合内
			List<ResId> ColorMaskid = new List<ResId>();

			IObservable<string> obs = Observable.CreateSafe<string>(observer =>
			{
				int DownLoadColorMaskNum = 0;
				HDAvartarModule.HDModuleHandle.ModuleTime.StartRecord(CharacterSerializedata.RoleName, "download_colorpart", DebugModuleTime.RECORD_TYPE.DOWNLOAD);
				Debug.Log("DownLoadClothChangeColor type:" + CharacterSerializedata.roleShape);
				CharacterSerializedata.QueryAllColorMaskResID(CharacterStyle, HDAvartarModule.HDModuleHandle.ResMgr, out resids);
				if (resids != null && resids.Length > 0)
					ColorMaskid.AddRange(resids);
				DownLoadColorMaskNum = ColorMaskid.Count;
				if (DownLoadColorMaskNum == 0)
				{
					HDAvartarModule.HDModuleHandle.ModuleTime.EndRecord(CharacterSerializedata.RoleName, "download_colorpart", DebugModuleTime.RECORD_TYPE.DOWNLOAD);
					observer.OnNext(null);
					observer.OnCompleted();
					return Disposable.Empty;
				}
				HDAvartarModule.HDModuleHandle.ResMgr.LoadAndCacheResAll(ColorMaskid.ToArray(), ECharacterStyle.CS_Full, (DownLoadResultData result) =>
				{
					HDAvartarModule.HDModuleHandle.ModuleTime.EndRecord(CharacterSerializedata.RoleName, "download_colorpart", DebugModuleTime.RECORD_TYPE.DOWNLOAD);
					if (!string.IsNullOrEmpty(result.error))
					{
						reslink.Remove();

						LoadPerBodyPartFinished(result.LoadPartData.part.PartName, result.LoadPartData.part.PartType, true, new List<ResId>() { result.LoadPartData.part.resid } , result);

						reslink.Remove();
						Debug.LogErrorFormat(string.Format("[DownLoadClothChangeColor] {0}", result.error));
						observer.OnNext(result.error);
						observer.OnError(new Exception(result.error));
					}
					else
					{
						reslink.Remove();

						ProcLoadTexMaskResult(result.LoadPartData.part.PartName, result);

						LoadPerBodyPartFinished(result.LoadPartData.part.PartName, result.LoadPartData.part.PartType, false, new List<ResId>() { result.LoadPartData.part.resid }, result);

						if (--DownLoadColorMaskNum == 0)
						{
							observer.OnNext(null);
							observer.OnCompleted();
						}
					}

				}, true, reslink);
				return Disposable.Empty;
			});

			return obs;

		}
		#endregion

		//获取模型身上所有材质数据
		private Material[] GetModelMaterialsByPartName(string PartName)
		{
			RolePartObj? info = AvatarRole.ModelsInBody.Find(p => p.PartName.Equals(PartName, StringComparison.Ordinal));

			if (info == null || info.Value.model == null)
			{
				Debug.LogWarningFormat("the partmodel is null!!!");
				return null;
			}

			var skin = info.Value.model.GetComponentInChildren<SkinnedMeshRenderer>();

			if (skin == null)
			{
				Debug.LogWarningFormat("[SetClothTexIntoMaterial] skin is null ! return ! PartName {0}", PartName);
				return null;
			}

			var mats = skin.sharedMaterials;

			if (mats == null || mats.Length == 0)
			{
				Debug.LogWarningFormat("[SetClothTexIntoMaterial] sharedMaterials is null ! return ! PartName {0}", PartName);
				return null;
			}

			return mats;
		}

		public void LoadClothColorInfo(LoadBodyPartResult part, out List<ColorRangeInfo> cinfos)
		{
			var skin = part.part.model.GetComponentInChildren<SkinnedMeshRenderer>();

			cinfos = null;

			if (skin == null)
			{
				Debug.Log("the body skin is null!");
				return;
			}


			var mats = skin.sharedMaterials;

			if (mats == null || mats.Length == 0)
			{
				Debug.Log("the body skin material is null!");
				return;
			}
			cinfos = new List<ColorRangeInfo>();
			RoleStyleConfig config = HDAvartarModule.HDModuleHandle.ResMgr.GetRoleStyleConfig(CharacterStyle);
			for (int i = 0; i < mats.Length; i++)
			{

				Material mat = mats[i];

				if (mat == null) continue;

				string texname = null;

				string MaskTexLocalName = null;

				if (IsSkinMat(config, mat.name, part.part.PartName)) continue;

				texname = CharacterInfo.GetClothTexResNameByShaderProperty(part.part.model.name, i, "_MainTex");
				var texres = CacheData.TexReses.FindData(t => t != null && t.Value.Resid.LocalResName == texname);

				if (!(texres != null && texres.Value.texinst != null))
				{
					continue;
				}

				MaskTexLocalName = CharacterInfo.GetColorMaskTextureName(part.part.model.name, i);
				var texmask = CacheData.TexMaskReses.FindData(t => t != null && t.Value.Resid.LocalResName == MaskTexLocalName);

				if (!(texmask != null && texmask.Value.texinst != null))
				{
					continue;
				}

				AreaMaskInfo maskArea = texmask.Value.MaskAreaInfo;

				ColorRangeInfo colorInfo = new ColorRangeInfo(i, texres.Value.texinst, texmask.Value.texinst, texmask.Value.MaskAreaInfo, texmask.Value.Resid);
				colorInfo.meshName = part.part.model.name;

				if (!cinfos.Contains(colorInfo))
					cinfos.Add(colorInfo);

			}

		}

		//返回差异数据
		public void GetTemplateRecoverInfo(CharacterInfo Templateinfo, bool isRecover, ref CharacterInfo Recoverinfo)
		{
			Recoverinfo = new CharacterInfo();

			Recoverinfo.SkeltonGuid = Templateinfo.SkeltonGuid;

			Recoverinfo.RoleName = this.gameObject.name;

			Recoverinfo.roleShape = Templateinfo.roleShape;

			if (isRecover)
			{
				Recoverinfo = Templateinfo;
			}
			else
			{
				var diffParts = Templateinfo.RoleParts.FindAll(item =>
				{
					//同类进行比较 新值与旧值比较
					var partType = item.type;
					var config = HDAvartarModule.HDModuleHandle.ResMgr.GetRoleStyleConfig(CharacterStyle);
					if (config == null)
					{

						Debug.LogFormat("StyleConfig is null ! :{0}", CharacterStyle);
						return false;
					}

					var part = config.QueryPartDescriptor(partType);
					if (part == null) return false;
					var defaultData = part.Value.QueryDefaultPart((data =>
					{
						return data.RoleType == CharacterSerializedata.roleShape;
					}));
					if (defaultData != null && defaultData.Value.DefaultpartName == item.RolepartPath)
					{
						return false;
					}

					return true;
				});

				if (diffParts != null && diffParts.Count > 0)
				{
					var diffpartsArray = ApplyInputResult(CharacterSerializedata.RoleParts.ToArray(), diffParts.ToArray());
					if (diffpartsArray != null)
					{
						Recoverinfo.RoleParts.AddRange(diffpartsArray);
					}
				}

				List<IModifierData> diffmodifierdatas = new List<IModifierData>();

				if (CharacterSerializedata.Modifierdatalist == null || CharacterSerializedata.Modifierdatalist.Count == 0)
				{

				}
				else
				{
					var diffmodifiers = CharacterSerializedata.Modifierdatalist.FindAll(m => !Templateinfo.Modifierdatalist.Exists(tm => tm.Name == m.Name));

					diffmodifierdatas.AddRange(diffmodifiers);
				}

				diffmodifierdatas.AddRange(Templateinfo.Modifierdatalist);

				Recoverinfo.Modifierdatalist.AddRange(diffmodifierdatas);
			}
		}

		public void OnDestroy()
		{

			Debug.Log("destory the character!");

			SkinnedMeshRenderer[] skins = this.gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();

			if (AvatarRole == null) return;


			foreach (var model in AvatarRole.ModelsInBody)
			{

				if (model.model == null) continue;

				var skin = model.model.GetComponentInChildren<SkinnedMeshRenderer>();

				Material[] mats = skin.sharedMaterials;

				for (int i = 0; i < mats.Length; i++)
				{
					Material mat = mats[i];

					if (mat == null) continue;

					List<string> texpros = HDAvartarModule.HDModuleHandle.ResMgr.GetShaderProptery(CharacterStyle, mat.shader.name);

					if (texpros == null || texpros.Count == 0) continue;

					foreach (var texpro in texpros)
					{
						string texname = texpro;

						Texture tex = mat.GetTexture(texname);

						if (tex == null) continue;

						if (tex.GetType() == typeof(RenderTexture))
						{
							var rendertex = tex as RenderTexture;
							rendertex.Release();

							UnityEngine.Object.DestroyImmediate(rendertex, true);
						}
					}

					if (mat.name.Contains("Clone") || mat.name.Contains("Instaniste"))
					{
						UnityEngine.Object.DestroyImmediate(mat);
					}
				}

				var mesh = skin.sharedMesh;

				if (mesh != null)
				{
					Debug.Log("destoryclonmesh:" + mesh.name);
					UnityEngine.Object.DestroyImmediate(mesh);
				}
			}

		}

		public void ChangeEditorShoes(ResId shoeId, Action<string> Finished, int layer = 0)
		{
			if (HDAvartarModule.HDModuleHandle.IsDebugRoleTime)
			{
				HDAvartarModule.HDModuleHandle.ModuleTime.StartRecord(CharacterSerializedata.RoleName, "download_roleXml", DebugModuleTime.RECORD_TYPE.DOWNLOAD);
			}
			//下载xml拆到各个部件
			HDAvartarModule.HDModuleHandle.ResMgr.LoadResByGuid(shoeId, CharacterStyle, CharacterLodLevel, (DownLoadResultData result) =>
			{
				if (HDAvartarModule.HDModuleHandle.IsDebugRoleTime)
				{
					HDAvartarModule.HDModuleHandle.ModuleTime.EndRecord(CharacterSerializedata.RoleName, "download_roleXml", DebugModuleTime.RECORD_TYPE.DOWNLOAD);
				}
				if (!string.IsNullOrEmpty(result.error))
				{
					Finished.Invoke(result.error);
				}
				else
				{
					CharacterInfo roleinfo = new CharacterInfo();

					DeserializeRolePartsToCharacterInfo(result.CachePath, ref roleinfo);

					ChangeEditorShoe(roleinfo, Finished, "Shoe", layer);
				}

			});
		}


	}
}
