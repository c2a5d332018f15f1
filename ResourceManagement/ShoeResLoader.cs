// The project's own base of the shoe product loaders (namespace ResourceManagement, which no part holds).
using System;
using UniRx;
using UnityEngine;

namespace ResourceManagement
{
    /// <summary>
    /// Loads the shoe product of a resource: its bundle, kept in CacheAB once loaded, and the product in it.
    /// </summary>
    public abstract class ShoeResLoader
    {
        protected string id;

        protected AssetBundle CacheAB;

        protected ShoeResLoader(string id)
        {
            this.id = id;
        }

        public abstract IObservable<GameObject> LoadShoeProduct();

        protected abstract IObservable<Unit> LoadAssetbundle();
    }
}
