/*
 * Builds the fixed set of loaders and routes every resource query to one of them by its exact
 * runtime type. The constructor creates local, common and personal loaders plus an AllLoader built
 * over those three, then calls Init with each loader's list position, which becomes that loader's
 * Flag. RefreshDatas clears every loader's cache and reloads all of them; the other methods pass
 * straight through to the loader FindMatchTypeLoader picks.
 */
using CommonUtility;
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

namespace ResourceManager
{
    /// <summary>
    ///  外观的搜索功能集中在管理器和NDR加载器内部实现
    ///  资源下载：本地、公共、个人
    /// </summary>
    public class ResourcesManager : IResourcesManager
    {


        /// <summary>
        /// 资源加载器预加载标准图分类中的公共库和本地库
        /// </summary>
        protected List<ILoader> loaders;

        public ResourcesManager()
        {
            // InitLoaders must run before the Init loop, since the loop numbers whatever list it
            // built; with the default list the flags are local 0, common 1, personal 2 and the
            // combined loader 3.
            InitLoaders();
            //非常重要的setter
            for (int i = 0; i < loaders.Count; i++)
                loaders[i].Init(i);
        }

        /// <summary>
        /// 先初始化全局加载器
        /// 再初始化局部加载器
        /// </summary>
        protected virtual void InitLoaders()
        {
            // Subclasses can override the settings factories below to change each loader's
            // configuration without overriding this method.
            LocalLoader localLoader = new LocalLoader(GenerateDefaultLocalLoader());
            CommonLoader commonLoader = new CommonLoader(GenerateDefaultCommonLoader());
            PersonalLoader personalLoader = new PersonalLoader(GenerateDefaultPersonalLoader());


            List<ILoader> par = new List<ILoader>() { localLoader, commonLoader, personalLoader };
            // The combined loader receives these same three instances, not new ones.
            AllLoader allLoader = new AllLoader(par);

            loaders = new List<ILoader>() { localLoader, commonLoader, personalLoader, allLoader };
        }


        /// <summary>
        /// 刷新数据管理器中加在的资源
        /// 包含本地，公共和个人资源
        /// </summary>
        public virtual void RefreshDatas()
        {
            //清空之前的资源缓存
            loaders.ForEach(x => x.ClearCacheData());



            //加载标准图分类下的资源
            LoadAllResources().Subscribe(
                r => { },
                () => { Debug.Log("Refresh Finish!!"); }
                );
        }



        /// <summary>
        /// 一次加载所有资源
        /// </summary>
        public virtual IObservable<int> LoadAllResources()
        {
            // RefreshDatas clears every loader's cache before subscribing to this.
            return new LoadAll(loaders);
        }

        /// <summary>
        /// 获得某类型加载器的某一个资源全部的数据
        /// 返回一个观察者，等待加载器将资源全部获取完后更新UI
        /// </summary>
        /// <param name="type"></param>
        /// <param name="index"></param>
        public virtual IObservable<ResRecord> GetOneRes(System.Type type, int index)
        {
            return null;
        }

        /// <summary>
        /// 搜索后根据匹配结果获取第index个资源的全部信息
        /// </summary>
        /// <param name="type"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public virtual IObservable<ResRecord> GetOneRes(System.Type type, int index, string keyWord)
        {
            return null;
        }


        /// <summary>
        /// 根据id获取对应1个资源
        /// </summary>
        /// <param name="resId"></param>
        /// <returns></returns>
        public virtual IObservable<object> GetOneRes(string resId, System.Type type)
        {
            // For NDRLoader-based loaders this downloads by id and does not need a loaded category
            // list.
            return FindMatchTypeLoader(type).OnNextOneResById(resId);
        }


        public virtual string GetOneResCachePath(System.Type type, string resID)
        {
            return FindMatchTypeLoader(type).GetOneResCachePath(resID);
        }


        public virtual string GetOneObjectResId(System.Type type, int index, out int typeFlag)
        {
            // index is a position in that loader's full list; typeFlag receives the loader's Flag.
            return FindMatchTypeLoader(type).GetOneObjectResID(index, out typeFlag);

        }

        public virtual string GetOneObjectResId(System.Type type, int index, string keyword, out int typeFlag)
        {
            // Here index is a position in the loader's latest search result for keyword, as
            // emitted by SearchResPreviewByKeyWord.
            return FindMatchTypeLoader(type).GetOneObjectResID(index, keyword, out typeFlag);
        }


        /// <summary>
        /// 返回某类型加载器的外观数量
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public int GetResCount(System.Type type)
        {

            return FindMatchTypeLoader(type).OnGetCacheResourcesCount();
        }

        /// <summary>
        /// 加载Scroll滚动需要显示的图片
        /// </summary>
        /// <param name="type"></param>
        /// <param name="listShowIndex"></param>
        public IObservable<ThumbnailData> GetResTexture(System.Type type, List<int> listShowIndex)
        {
            return Observable.CreateSafe<ThumbnailData>(observer =>
            {
                // Wrapped so the loader's work starts only on subscription, and runs once per
                // subscriber.
                FindMatchTypeLoader(type).OnNextResTexture(listShowIndex, observer);
                return (observer as IDisposable) ?? Disposable.Empty;
            });
        }

        /// <summary>
        /// 对指定类型的加载器进行搜索
        /// 将预览的图像和数量返回到UI层
        /// </summary>
        /// <param name="type"></param>
        /// <param name="keyword"></param>
        /// <returns></returns>
        public IObservable<ThumbnailData> SearchResPreviewByKeyWord(System.Type type, string keyword)
        {
            return FindMatchTypeLoader(type).OnNextResPreviewMatchKeyWord(keyword);
        }

        /// <summary>
        /// 根据索引获取对应的UUID
        /// </summary>
        /// <param name="type"></param>
        /// <param name="listIndex"></param>
        /// <returns></returns>
        public List<string> GetResIdByIndex(System.Type type, List<int> listIndex)
        {
            return FindMatchTypeLoader(type).GetResIDByIndex(listIndex);

        }

        /// <summary>
        /// 将某一分类的所有外观信息返回到上层
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public List<ResRecord> GetResByType(System.Type type)
        {
            return FindMatchTypeLoader(type).GetAllResRecord();
        }

        /// <summary>
        /// 匹配对应类型的加载器
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        protected ILoader FindMatchTypeLoader(System.Type type)
        {
            // Matches the exact runtime type, so a base type such as NDRLoader matches no loader
            // whose type derives from it; Find returns the first match or null.
            return loaders.Find(x => x.GetType() == type);
        }

        public int GetLoadersCount()
        {
            return loaders.Count;
        }




        #region Configure default load nd strategy
        /// <summary>
        /// Override points for subclasses to supply different settings; InitLoaders calls them
        /// during construction.
        /// </summary>
        protected virtual LocalLoaderSettings GenerateDefaultLocalLoader()
        {
            return new LocalLoaderSettings();
        }

        protected virtual CommonLoaderSettings GenerateDefaultCommonLoader()
        {
            return new CommonLoaderSettings();
        }

        protected virtual PersonalLoaderSettings GenerateDefaultPersonalLoader()
        {
            return new PersonalLoaderSettings();
        }
        #endregion
    }
}
