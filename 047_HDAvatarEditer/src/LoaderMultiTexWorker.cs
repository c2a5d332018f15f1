/*
 * Asks the resource manager about a list of textures, then loads the ones it reports for download
 * at three LOD steps, reporting each step through the same callback. LoadInfo maps each download
 * entry back to its ResId by local name, then calls LoadTexLod for lods 0, 1 and 2. LoadTexLod
 * starts one promise per ResId that resolves when ResourceFactory.LoadMultiTexture answers. It
 * waits for all of them and builds a TexDownResult from the textures that loaded without error. So
 * one LoadInfo calls Finished three times, or once with a default result when nothing needs
 * downloading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static HDAvatarEditer.HDAvartarModule;
using GarreLor;

namespace HDAvatarEditer
{
    #region 多lod down加载任务
    public class LoaderMultiTexWorker
    {
        string style;


        TexDownResult OutputData;
        List<ResId> InputData;

        /// <summary>
        /// Inlodlevel is passed as exp_lod to every LoadTexLod call. The resource manager request
        /// itself uses the owner's CharacterLodLevel instead.
        /// </summary>
        public LoaderMultiTexWorker(List<ResId> InInputdata, string Instyle,int Inlodlevel, CharacterBase  InOwner, Action<TexDownResult> Infinished)
        {
            this.style = Instyle;
            Finished = Infinished;
            InputData = InInputdata;
            lodlevel = Inlodlevel;
            Owner = InOwner;
        }

        private int lodlevel;

        CharacterBase Owner;

        Action<TexDownResult> Finished = null;

        public void LoadInfo()
        {
            HDModuleHandle.ResMgr.LoadResByGuidList(InputData,style, Owner.CharacterLodLevel,
           result =>
           {

               List<ResId> loaddown_texguids = new List<ResId>();
               // A default TexDownResult has a null Texlist and lodlevel 0.
               if (result.downLoadList == null || result.downLoadList.Count == 0)
               {
                   Finished(default(TexDownResult));
               }
               else
               {


                   //先拿到需要下载的贴图
                   foreach (var item in result.downLoadList)
                   {
                       // Find returns the default ResId when no input entry has that local name,
                       // and that default is still added to the list.
                       ResId cost_id = InputData.Find(lid => lid.LocalResName == item.Id);
                       loaddown_texguids.Add(cost_id);
                   }

                   int ltopexp_lod = 3;

                   for (int i = 0; i < ltopexp_lod; i++)
                   {
                       // A copy of the loop index, so the value passed on stays fixed for that
                       // step.
                       int _i = i;
                       LoadTexLod(loaddown_texguids, style, _i, lodlevel, Finished);

                   }

                }
           });
        }


        #region 单次请求加载贴图

        public void LoadTexLod(List<ResId> texguids, string style, int lod, int exp_lod, Action<TexDownResult> Infinished)
        {
            if (texguids == null || texguids.Count == 0)
            {
                Infinished(default(TexDownResult));
                return;
            }

            List<IPromise> itempromiselist = new List<IPromise>();

            //加载贴图
            foreach (var texresid in texguids)
            {
                var tempPromise = new Promise<TexLoaderData?>((tP, data) =>
                {

                    // data is the ResId handed to Start below.
                    var guid = (ResId)data;

                    ResourceFactory.LoadMultiTexture(guid, (resid, style2, lod2, resulttex) =>
                    {
                        // The promise resolves with the loaded data, which becomes one element of
                        // the object array that Promise.all receives.
                        tP.Resolve(resulttex.Value);
                    }, true, style, lod,exp_lod
                   );
                });
                tempPromise.Start(texresid);
                itempromiselist.Add(tempPromise);
            }




            Promise.all(itempromiselist.ToArray(), (allp, data) =>
            {
                TexDownResult result = new TexDownResult();
                result.Texlist= new List<TexInfo>();
                var objs = (object[])data;

                if (objs == null || objs.Length == 0)
                {
                    Infinished(result);
                }
                else
                {
                    // The result is tagged with the requested lod. Each TexInfo keeps the lod the
                    // loader reported for it.
                    result.lodlevel = lod;


                    result.Texlist = new List<TexInfo>();

                    foreach (var objitem in objs)
                    {
                        TexLoaderData texData = (TexLoaderData)objitem;
                        // Failed textures are dropped, so Texlist can be shorter than texguids.
                        if (texData.bError)
                        {

                            continue;
                        }

                        var objres = new TexInfo();

                        objres.LocalName = texData.guid.LocalResName;

                        objres.lodlevel = texData.lod;
                        objres.tex = texData.loadObject;
                        result.Texlist.Add(objres);
                    }
                    UnityEngine.Debug.Log("===============================================");
                    UnityEngine.Debug.Log("LoaderMultiTexWorker texlod:" + result.lodlevel);
                    UnityEngine.Debug.Log("===============================================");


                    Infinished(result);

                }
                // The aggregate promise resolves only after the callback has received its result.
                allp.Resolve(null);
            });

        }



        #endregion
    }
    #endregion
}
