/*
 * Shared base for resource loader workers. It holds the input and output data, the owning
 * character and a completion callback. Subclasses override LoadResinfo to start loading, and
 * FinishFile to store their result before the callback fires.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;


namespace HDAvatarEditer
{
    public class ResLoaderWorkerBase<Tin, Tout> : ILoaderWorkerInterface where Tin : struct, IResCache where Tout : IResCache
    {
        protected Tin InputData;
        //输出的数据
        protected Tout OutputData;

        /// <summary>
        /// Completion callback: null means success, and a non-null string is the error text.
        /// </summary>
        public Action<string> FinishedDel;

        public virtual LoadResType LoaderType
        {
            get
            {
                return LoadResType.BodyPart;
            }
        }
        public CharacterBase Owner = null;

        public ResLoaderWorkerBase()
        {

        }

        public ResLoaderWorkerBase(Tin InData, CharacterBase InOwner, Action<string> Finish)
        {
            this.InputData = InData;
            this.Owner = InOwner;
            this.FinishedDel = Finish;
        }



        protected virtual void FinishFile()
        {
            if (FinishedDel != null)
                FinishedDel(null);
        }

        public virtual void LoadResinfo()
        {

        }
    }
}
