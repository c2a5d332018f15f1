/*
 * Bundle result data holding one loaded asset as object. Assset casts it to T and yields null for
 * any other type.
 */
using UnityEngine;

namespace GarreLor
{
    internal class TABLoaderData<T> : ABLoaderData where T : class
    {
        public object t;

        public T Assset
        {
            get
            {
                return t as T;
            }
        }
        public override object Get()
        {
            return t;
        }
    }
}
