// The project's own contract of a slide element builder, registered in the container under its element tag.
using System;
using PriviZo.DataProvider.BaseData;
using UnityEngine;

namespace CalsaVoCommon
{
    public interface IElementFactory
    {
        /// <summary>
        /// Builds the element from its saved JSON under parent and hands the new instance to callback.
        /// </summary>
        void Create(string buildParam, GameObject parent, Action<BaseInstance> callback);
    }
}
