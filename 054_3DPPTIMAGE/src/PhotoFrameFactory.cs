/*
 * Create resolves a CompositePhotoFrame from the global container, initialises it on gameObj with
 * one frame entry's JSON, and returns it. borderWrapper defaults to 1.
 */
using Autofac;
using Autofac.Features.Indexed;
using LitJson;
using UnityEngine;

namespace _3DPPT_IMAGE
{
    [Register]
    public class PhotoFrameFactory
    {
        public IPhotoFrameItem Create(GameObject gameObj,JsonData data, float borderFactor,float borderWrapper = 1)
        {
            CompositePhotoFrame photoFrame = DependencyInjection.Container.Resolve<CompositePhotoFrame>();
            photoFrame.Init(gameObj, data, borderFactor, borderWrapper);
            return photoFrame;
        }
    }
}
