/*
 * Keeps a process-wide list of models built from JSON strings and reports each new model's
 * resource id through a callback. ModelData reads the "materialId" and "name" fields of a JSON
 * object. ModelManager is a lazily created singleton. Its CreateModel builds a Model from the
 * JSON, stores it, logs its id and calls back with 1 and that id. Release empties the list.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace EltaTix
{
    public class ModelData 
    {
        public string Name;
        public string ResID;

        /// <summary>
        /// A key that is missing leaves its field unchanged, and a null object changes nothing, so
        /// a reused instance can keep values from an earlier parse.
        /// </summary>
        public void Parse(JObject jObj)
        {
            if (jObj == null)
                return;

            JToken token = null;

            if (jObj != null)
            {
                if (jObj.TryGetValue("materialId", out token))
                {
                    this.ResID = token.ToString();

                }
                if (jObj.TryGetValue("name", out token))
                {
                    this.Name = token.ToString();
                }
            }
        }

    }


    public class ModelManager
    {
        private static object locker = new object();
        public static ModelManager _instance = null;
        public static ModelManager Instance
        {
            get
            {
                if (_instance == null)
                {
            
                    // Double-checked lock: the outer test skips locking once the instance exists,
                    // and the inner test stops two threads that both saw null from each creating
                    // one.
                    lock (locker)
                    {
                        if (_instance == null)
                            _instance = new ModelManager();
                    }
                }


                return _instance;
            }
        }

        private List<Model> _modelSet = new List<Model>();

        private ModelManager()
        {

        }

        public void CreateModel(string json, Action<int, string> callback)
        {
            // Null or empty JSON returns before the callback, so the caller gets no reply in that
            // case.
            if (string.IsNullOrEmpty(json))
                return;

            Model modelBase = new Model();
            modelBase.Create(json);


            if (this._modelSet != null)
            {
                this._modelSet.Add(modelBase);
            }

            Debug.Log(" ## Uni Output ## cls:ModelController func:OnReceiveModel info: receive model resID " + modelBase.Data.ResID);

            if (callback != null)
                callback(1, modelBase.Data.ResID);
        }

        public void Release()
        {
            if (this._modelSet != null)
            {
                this._modelSet.Clear();
            }
        }

    }
}
