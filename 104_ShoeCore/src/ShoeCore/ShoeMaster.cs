using System.IO;
using UnityEngine;
using CommonUtility;

namespace ShoeCore
{
    //UnityRx
    using System;
    using UniRx;

    public class ShoeMaster
    {
        private Shoe currentEditShoe;
        /// <summary>
        /// 外部脚本做循环依赖的解耦操作
        /// </summary>
        public ShoeAdapter adapter;
        public AssetBundle ShoeDataAssets;

        public ShoeEventExtension shoeExtension;

        private static ShoeMaster _ins;

        /// <summary>
        /// Gets the shoe data ABpath.
        /// </summary>
        /// <value>The shoe data ABpath.</value>
        private string shoeDataABpath
        {
            get
            {
                return string.Format("{0}/ShoeEditor/AssetBundle/ShoeData.assetbundle", Application.streamingAssetsPath);
            }
        }

        /// <summary>
        /// Gets the singleton.
        /// </summary>
        /// <value>The singleton.</value>
        public static ShoeMaster singleton
        {
            get
            {
                // Lazy creation without locking; only safe when called from one thread.
                if (_ins == null)
                {
                    _ins = new ShoeMaster();
                }
                return _ins;
            }
        }

        /// <summary>
        /// Init the specified EditShoe and adapter.
        /// </summary>
        /// <param name="EditShoe">Edit shoe.</param>
        /// <param name="adapter">Adapter.</param>
        public void Init(Shoe EditShoe, ShoeAdapter adapter)
        {
            this.currentEditShoe = EditShoe;
            this.adapter = adapter;
            // The extension is created by the adapter, so a null adapter throws here before any
            // event fires.
            this.shoeExtension = adapter.CreateExtension();
            this.shoeExtension.OnCreateNewShoe(EditShoe);
        }

        /// <summary>
        /// Gets the current shoe.
        /// </summary>
        /// <returns>The current shoe.</returns>
        public Shoe GetCurrentShoe()
        {
            return currentEditShoe;
        }

        /// <summary>
        /// Ons the re fresh personal library.
        /// </summary>
        public void OnRefreshPersonalLibrary()
        {
            ShoeEventDispatcher.EventHappend(ShoeEventType.ResourceUpdate, 0f);
        }

        public void OnRefreshAllModify()
        {
            ShoeEventDispatcher.EventHappend(ShoeEventType.LoadNewShoeProduct);
        }

       
        /// <summary>
        /// Load the specified path.
        /// </summary>
        /// <param name="path">Path.</param>
        public T Load<T>(string path) where T :UnityEngine.Object
        {
            // An empty path returns null after logging rather than querying the bundle.
            if (path.IsNullOrEmpty())
            {
                Debug.Log(("The Resource Name Can't be null!").ToYellow());
                return null;
            }

            // The ShoeData bundle is opened once and reused by both Load and LoadAsync.
            if (ShoeDataAssets == null)
            {
                ShoeDataAssets = AssetbundleManager.LoadAssetbundle(shoeDataABpath);
            }

            return ShoeDataAssets.LoadAsset<T>(path);
        }

        /// <summary>
        /// Loads the asynchronous.
        /// </summary>
        /// <returns>The asynchronous.</returns>
        /// <param name="path">Path.</param>
        /// <typeparam name="T">Asset Type</typeparam>
        public System.IObservable<T> LoadAsync<T>(string path)where T :UnityEngine.Object
        {
            if(ShoeDataAssets == null)
            {
                ShoeDataAssets = AssetbundleManager.LoadAssetbundle(shoeDataABpath);
            }

            // The result is cast with as T, so an asset of another type arrives as null.
            return ShoeDataAssets.LoadAssetAsync<T>(path).AsAsyncOperationObservable().Select(x => x.asset as T);
        }

        /// <summary>
        /// The b viewing.
        /// </summary>
        public bool bViewing = false;
        private static object locker = new object();
    }
}
