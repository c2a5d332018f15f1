/*
 * Reports the resource ids a photo wall element depends on by returning the ResFiles of its
 * ItemDataPhotoWall.
 */
namespace _3DPPT_IMAGE_PLUGIN{
    using Autofac;
    using PriviZo.DataProvider.BaseData;
    using CalsaVoCommon;
    using System;
    using System.Collections.Generic;
    using GarreLor;
    using _3DPPT_IMAGE;

    [Register(Singleton = true, As = typeof(IResourceElement), Key = "PhotoWallComp")]
    public class PhotoWallResourceElement : IResourceElement
    {
        public List<string> GetElementRes(BaseData itemData)
        {
            if (itemData == null)
            {
                throw new ArgumentNullException("itemData");
            }

            if (itemData is ItemDataPhotoWall)
            {
                // ResFiles is returned directly, so the result may be null; any other BaseData
                // type is rejected with ArgumentException.
                return (itemData as ItemDataPhotoWall).ResFiles;
            }
            else
            {
                throw new ArgumentException("itemData");
            }
        }
    }
}
