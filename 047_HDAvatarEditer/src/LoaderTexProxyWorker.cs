/*
 * Asks the resource manager about textures and loads each downloaded one with
 * ResourceFactory.LoadTexture at the stored lod. It gathers them into one TexDownResult keyed by
 * local resource name. LoadInfo starts OutputData with the owner's LOD level and an empty list,
 * and times the download and each load when role timing debug is on. Each error-free download
 * entry becomes a promise whose loader callback writes into the shared OutputData, replacing an
 * entry with the same name. After all promises finish, Finished is called only when the list is
 * empty or every entry has the same lod.
 */
using System;
using System.Collections.Generic;
using static HDAvatarEditer.HDAvartarModule;
using GarreLor;

namespace HDAvatarEditer
{
    #region 下载任务

    public class LoaderTexProxyWorker
    {
        string style;


        TexDownResult OutputData;
        List<ResId> InputData;

        public LoaderTexProxyWorker(List<ResId> InInputdata, string Instyle,int Inlodlevel,CharacterBase InOwner, Action<TexDownResult> Infinished)
        {
            this.style = Instyle;
            Finished = Infinished;
            InputData = InInputdata;
            lodlevel = Inlodlevel;
            Owner = InOwner;
        }

        /// <summary>
        /// Leaves Owner, InputData and Finished unset, all of which LoadInfo reads.
        /// </summary>
        public LoaderTexProxyWorker()
        {
        }

        private int lodlevel;
 
        CharacterBase Owner;

        Action<TexDownResult> Finished = null;


        #region 贴图下载

        public void LoadInfo()
        {

            // A fresh result for each LoadInfo call, shared by every loader callback started from
            // that call.
            OutputData = new TexDownResult();
            //默认加载 最后贴图的lod
            OutputData.lodlevel = Owner.CharacterLodLevel;
            OutputData.Texlist = new List<TexInfo>();

            if (HDModuleHandle.IsDebugRoleTime)
            {
                HDModuleHandle.ModuleTime.StartRecord(Owner.CharacterSerializedata.RoleName,"download_Tex_" + InputData.Count,  DebugModuleTime.RECORD_TYPE.DOWNLOAD   );

            }

            HDModuleHandle.ResMgr.LoadResByGuidList(InputData,style, Owner.CharacterLodLevel,
           result =>
           {



               // Only a null list returns early. An empty list goes on and reaches the empty
               // promise check below, which also calls Finished with an empty Texlist.
               if (result.downLoadList == null)
               {
                   Finished(OutputData);
               }
               else
               {

                   if (HDModuleHandle.IsDebugRoleTime)
                   {
                       HDModuleHandle.ModuleTime.EndRecord(Owner.CharacterSerializedata.RoleName ,"download_Tex_" + InputData.Count, DebugModuleTime.RECORD_TYPE.DOWNLOAD);

                   }


                   List<IPromise> itempromiselist = new List<IPromise>();



                   foreach (var item in result.downLoadList)
                   {
                       // Entries that report an error get no promise and leave no entry in the
                       // result.
                       if (!string.IsNullOrEmpty(item.Error))
                       {
                           continue;
                       }

                       var tempPromise = new Promise<TexLoaderData?>((p, data) =>
                       {
                           // File size is measured only if the local file exists; otherwise null
                           // goes to the timing record.
                           long? filesize = null;
                           if (!string.IsNullOrEmpty(item.LocalPath) && System.IO.File.Exists(item.LocalPath))
                           {
                               var fileinfo = new System.IO.FileInfo(item.LocalPath);
                               filesize = fileinfo.Length;
                           }

                           // The name includes the item Id, so each load's start and end records
                           // pair up.
                           string loadtexname = "load_Tex_" + item.Id;


                           if (HDModuleHandle.IsDebugRoleTime)
                           {
                               HDModuleHandle.ModuleTime.StartRecord(Owner.CharacterSerializedata.RoleName,loadtexname,  DebugModuleTime.RECORD_TYPE.LOAD);

                           }


                           // data is the ResId built below from the entry's ResourceId and Id with
                           // type "assetbundle".
                           var path = (ResId)data;
                           ResourceFactory.LoadTexture(path, (guid, style, lod, texresult) =>
                           {



                               if (HDModuleHandle.IsDebugRoleTime)
                               {
                                   HDModuleHandle.ModuleTime.EndRecord(Owner.CharacterSerializedata.RoleName ,loadtexname ,  DebugModuleTime.RECORD_TYPE.LOAD, filesize);

                               }


                               if (texresult.HasValue)
                               {
                                   TexLoaderData datatemp = texresult.Value;

                                   if (!datatemp.bError)
                                   {
                                       var texinfo = new TexInfo();
                                       texinfo.tex = datatemp.loadObject;
                                       texinfo.lodlevel = datatemp.lod;
                         
                                       texinfo.LocalName = path.LocalResName;
                                     //取得当前阶段加载完成资源的信息
                                       int curstep_texinfo_index = OutputData.GetTexInfoIndexByResName(path.LocalResName);
                                      if(curstep_texinfo_index == -1)
                                       {
                                           OutputData.Texlist.Add(texinfo);
                                       }
                                       else
                                       {
                                           OutputData.Texlist[curstep_texinfo_index] = texinfo;
                                       }

                                   }
                                   else
                                   {

                                       // A failed load still records its name and lod, with no
                                       // texture, so it takes part in the lod check below.
                                       var texinfo = new TexInfo();

                                       texinfo.lodlevel= datatemp.lod;
                                    
                                       texinfo.LocalName = path.LocalResName;
                                   //取得当前阶段加载完成资源的信息
                                   int curstep_texinfo_index = OutputData.GetTexInfoIndexByResName(path.LocalResName);
                                       if (curstep_texinfo_index == -1)
                                       {
                                           OutputData.Texlist.Add(texinfo);

                                       }
                                       else
                                       {
                                           OutputData.Texlist[curstep_texinfo_index] = texinfo;
                                       }
                                   }
                               }

                               // The promise resolves with the raw result, whether it succeeded or
                               // not, so Promise.all counts every started load.
                               p.Resolve(texresult);

                           }, false, this.style, lodlevel);

                       });

                        
                       ResId itemiden = new ResId(item.ResourceId, item.Id, "assetbundle");   
                       tempPromise.Start(itemiden);
                       itempromiselist.Add(tempPromise);

                   }


                   if (itempromiselist == null || itempromiselist.Count == 0)
                   {

                       Finished(OutputData);
                   }
                   else
                      Promise.all(itempromiselist.ToArray(), (allp, data) =>
                   {
                       // When the list is empty, the result keeps the owner's CharacterLodLevel
                       // set at the start.
                       if (OutputData.Texlist.Count == 0)
                       {
                           Finished(OutputData);
                           allp.Resolve(null);
                           return;
                       }
                       // The first entry's lod is the reference. The inner loop compares every
                       // entry with it, and the outer loop repeats the same check. Example: lods
                       // 2, 2, 2 give lodIsSame true and lodlevel 2; lods 2, 1 give false.
                       int temp_minlod = OutputData.Texlist[0].lodlevel;

                       int temp_mp_lod = temp_minlod;
                       bool lodIsSame = true;

                       foreach (var texItem in OutputData.Texlist)
                       {
                           foreach (var texTempItem in OutputData.Texlist)
                           {
                               if (temp_mp_lod != texTempItem.lodlevel)
                               {
                                   lodIsSame = false;
                                   break;
                               }
                           }
                       }



                       // When the lods differ, this callback calls neither Finished nor
                       // allp.Resolve.
                       if (lodIsSame)
                       {
                           OutputData.lodlevel = temp_minlod;

                           Finished(OutputData);

                           allp.Resolve(null);
                       }
                   }
                   );



               }
           });
        }

        #endregion


    }
    #endregion
}
