/*
 * Generic base for loader proxies. It holds the owning character, the input modifier data and a
 * finish callback, and derives name, type and serialized bytes from the input. A subclass calls
 * Finish(result) once loading is done; this stamps the input's name on the result, stores it as
 * OutputData, writes it into the character data and then invokes the callback.
 */
using System;
using UnityEngine;

namespace HDAvatarEditer
{
    public class LoaderProxyBase<TIn, TOut> where TIn : struct, IModifierData
        where TOut : struct, ILoadedData
    {
        public LoaderProxyBase(CharacterBase InOwner, TIn inputData, Action OnLoadFinish)
        {
            this.Owner = InOwner;
            this.InputData = inputData;
            this.LoadFinished = OnLoadFinish;
            OutputData = null;
        }

        public LoaderProxyBase()
        {
        }

        public CharacterBase Owner { get; set; }

        public TIn InputData { get; set; }

        /// <summary>
        /// Null until Finish runs; LoadResult exposes the same value boxed as object.
        /// </summary>
        public TOut? OutputData { get; protected set; }

        public object LoadResult { get { return this.OutputData; } }

        public string Name { get { return this.InputData.Name; } }

        public MODIFIER_TYPE Type { get { return this.InputData.Type; } }

        public byte[] ByteCode
        {
            get { return SerializeHelper.Serialize<TIn>(InputData); }
        }

        public Action LoadFinished { get; set; }

        public virtual void Finish(TOut Result)
        {
            Result.Name = InputData.Name;
            OutputData = Result;
            Finish();
        }

        protected virtual void Finish()
        {
            if (OutputData.HasValue)
            {
                OutputData.Value.SaveToCharacterData(Owner);
            }
            if (LoadFinished != null)
                LoadFinished();
        }
    }
}
