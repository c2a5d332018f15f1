/*
 * Loads a character's dmap byte asset and turns it into Vector3 vertex deltas. LoadResinfo first
 * asks ResourceFactory.CheckAsset whether the asset is available for the owner's style and LOD. If
 * it is, the asset is loaded directly; otherwise it is downloaded through ResMgr and then loaded
 * from the result. LoadAsset converts the bytes, fills OutputData and calls FinishFile, while
 * failures end the worker through FinishedDel with an error string. When role-time debugging is
 * on, timing records wrap both the download and the load.
 */
using System;
using UnityEngine;
using System.IO;

namespace HDAvatarEditer
{
	public class DmapBytesLoaderWorker : ResLoaderWorkerBase<LoaderWorkerInfo, DmapByteResult>
	{

		public DmapBytesLoaderWorker(LoaderWorkerInfo InInfo, CharacterBase InOwner, Action<string> Finished)
			: base(InInfo ,InOwner, Finished)
		{
		}

		public override void LoadResinfo()
		{

			ResId _DmapId;
			bool _IsUma = ResourceFactory.CheckAsset(InputData.Resid, Owner.CharacterStyle, Owner.CharacterLodLevel, out _DmapId);
			if(_IsUma)
			{
				// The id resolved by CheckAsset replaces the input id, so the load and any later
				// error message both use it.
				InputData.Resid = _DmapId;
				LoadAsset(InputData.Resid);
			}
			else
			{
				if (HDAvartarModule.HDModuleHandle.IsDebugRoleTime)
				{
					HDAvartarModule.HDModuleHandle.ModuleTime.StartRecord(
						Owner.CharacterSerializedata.RoleName
						, "download_dmap_"+InputData.Resid.GetLocalOrNetGuid()
						, DebugModuleTime.RECORD_TYPE.DOWNLOAD);
				}
				HDAvartarModule.HDModuleHandle.ResMgr.LoadResByGuid(InputData.Resid,
				                                    Owner.CharacterStyle,
				                                    Owner.CharacterLodLevel, result =>
				                                    {
					if (string.IsNullOrEmpty(result.error))
					{
						var _FileInfo = new FileInfo(result.CachePath);
						// A missing cache file gives a length of 0, which is only passed on as the
						// size for the timing record.
						var _Lenth = _FileInfo.Exists ? _FileInfo.Length : 0;
						if (HDAvartarModule.HDModuleHandle.IsDebugRoleTime)
						{
							HDAvartarModule.HDModuleHandle.ModuleTime.EndRecord(
								Owner.CharacterSerializedata.RoleName
								, "download_dmap_"+InputData.Resid.GetLocalOrNetGuid()
								, DebugModuleTime.RECORD_TYPE.DOWNLOAD
								,_Lenth);
						}
						// The downloaded asset is addressed by the result's net guid and name,
						// typed as a byte file, rather than by InputData.Resid.
						ResId _TempDmapid = new ResId(result.Netguid, result.ResName, RESTYPE.ByteFile.ToString());
						LoadAsset(_TempDmapid, _Lenth);
					}
					else
					{
						if (HDAvartarModule.HDModuleHandle.IsDebugRoleTime)
						{
							HDAvartarModule.HDModuleHandle.ModuleTime.EndRecord(
								Owner.CharacterSerializedata.RoleName
								, "download_dmap_"+InputData.Resid.GetLocalOrNetGuid()
								, DebugModuleTime.RECORD_TYPE.DOWNLOAD);
						}
						// On a download error the record is closed without a size and the worker
						// ends with that error, skipping LoadAsset.
						FinishedDel( result.error);
					}
				});
			}
		}
		void LoadAsset(
			ResId Filedmapid, 
			long?filesize = null
			)
		{
			if (HDAvartarModule.HDModuleHandle.IsDebugRoleTime)
			{
				HDAvartarModule.HDModuleHandle.ModuleTime.StartRecord(
					Owner.CharacterSerializedata.RoleName
					, "load_dmap_" + Filedmapid.GetLocalOrNetGuid()
					, DebugModuleTime.RECORD_TYPE.LOAD);
			}
		
			ResourceFactory.LoadAsset(Filedmapid, (guid, style, lod, objs) =>
			                          {
				byte[] _Bytes = null;
				Vector3[] _DeltaVertices = null;
				if (objs != null)
				{
					// Only the first returned object is used, cast to byte[].
					_Bytes = (byte[])objs[0];
					if (_Bytes != null)
					{
						_DeltaVertices = RetargetAvatar.BytesToVector3List(_Bytes);
						OutputData.Resid = Filedmapid;
						OutputData.DeltaVertices = _DeltaVertices;
						FinishFile();
					}
					else
					{
						string _errorstr = "dmap bytes 数据为空： " + InputData.Resid.GetidInfoforPrint();
						FinishedDel(_errorstr);
					}
				}
				else
				{
					string _errorstr = "dmap bytes 数据为空： " + InputData.Resid.GetidInfoforPrint();
					FinishedDel(_errorstr);
				}
                // The load record is closed after both success and failure; filesize stays null
                // when the asset needed no download.
                if (HDAvartarModule.HDModuleHandle.IsDebugRoleTime)
				{
					HDAvartarModule.HDModuleHandle.ModuleTime.EndRecord(
						Owner.CharacterSerializedata.RoleName
						, "load_dmap_" + Filedmapid.GetLocalOrNetGuid()
						, DebugModuleTime.RECORD_TYPE.LOAD
						,filesize);
				}
			}, HDAvartarModule.HDModuleHandle.IsLoadResChe, Owner.CharacterStyle, Owner.CharacterLodLevel);
		}

		protected override void FinishFile()
		{
			// The owner's cache receives the result before the base completion runs.
			Owner.CacheData.DmapByteInfos.UpdateData(OutputData);
			base.FinishFile();
		}
	}
}
