/*
 * Keeps the image module's shared settings in one singleton: the asset-bundle and frame paths, a
 * cache path, and the layer and tag names used for images, frames and photo walls. Initialize
 * stores the two paths and then has PWAnimCommon build its map of photo-wall animation styles.
 * Until that map is filled, style lookups return null for every show type. InitTagAndLayer
 * replaces only the names it is given as non-empty strings. SetLayer is a static helper that
 * applies a layer id and a tag to an object and, by default, to all of its descendants.
 */
using System;
using UnityEngine;
using _3DPPT_IMAGE;
using PhotoWallAnimStyle;
using PriviZo.DataProvider.DataConvert;

namespace _3DPPT_IMAGE
{
    /// <summary>
    /// The four clip edges have no access modifier, so they are private to this class.
    /// </summary>
    [DataStruct]
    public class ImageClipParam
    {
        float clipTop { get; set; }
        float clipRight { get; set; }
        float clipBottom { get; set; }
        float clipLeft { get; set; }
    }
    public class ImageCompInitialize : Singleton<ImageCompInitialize>
    {
        string _abPath = string.Empty;
        /// <summary>
        /// Unlike the other strings, this has no initializer and stays null until CachePath is set.
        /// </summary>
        string _cachePath;
        string _imageFramePath = string.Empty;
        /// <summary>
        /// Each default holds until InitTagAndLayer receives a non-empty replacement. "Default" and
        /// "Untagged" are Unity's built-in layer and tag names.
        /// </summary>
        string _imageLayerName = "Default";
        string _frameRootLayerName = "Default";
        string _frameLayerName = "Default";
        string _imageTagName = "Untagged";
        string _imageFrameTagName = "Untagged";
        string _photoWallLayerName = "Selectable";
        string _photoWallItemLayerName = "Default";
        string _photoWallTagName = "TagPhotoWall";
        public string CachePath
        {
            get
            {
                return _cachePath;
            }
            set
            {
                _cachePath = value;
            }
        }
        /// <summary>
        /// Read-only from outside; only Initialize assigns these two paths.
        /// </summary>
        public string abPath { get { return _abPath; } }
        public string imageFramePath { get { return _imageFramePath; } }
        public string imageLayerName { get { return _imageLayerName; } set { _imageLayerName = value; } }
        public string frameRootLayerName { get { return _frameRootLayerName; } set { _frameRootLayerName = value; } }
        public string frameLayerName { get { return _frameLayerName; } set { _frameLayerName = value; } }
        public string imageTagName { get { return _imageTagName; } set { _imageTagName = value; } }
        public string imageFrameTagName { get { return _imageFrameTagName; } set { _imageFrameTagName = value; } }
        public string photoWallLayerName { get { return _photoWallLayerName; } set { _photoWallLayerName = value; } }
        public string photoWallItemLayerName { get { return _photoWallItemLayerName; } set { _photoWallItemLayerName = value; } }
        public string photoWallTagName { get { return _photoWallTagName; } set { _photoWallTagName = value; } }

        public void Initialize(string abAssetPath, string framePath)
        {
            _abPath = abAssetPath;
            _imageFramePath = framePath;
            // Calling Initialize again rescans the assembly, but keys already in the style map are
            // kept rather than added twice.
            PWAnimCommon.Instance.InitData();
        }

        //设置资源最终所在的层和Tag
        public static void SetLayer(GameObject gameObject,int layerId,string tagName,bool containChildren = true)
        {
            // When containChildren is true, the walk is depth-first over every level. Each
            // recursive call catches its own exceptions, for example assigning a tag the project
            // does not define. A failure on one object is logged and skips only that object's
            // subtree, while its siblings are still processed.
            try
            {
                if (gameObject != null)
                {
                    // The layer is set before the tag, so if the tag assignment throws, this
                    // object's layer has already changed.
                    gameObject.layer = layerId;
                    gameObject.tag = tagName;

                    if (containChildren)
                    {
                        Transform tran = gameObject.transform;
                        if (tran != null)
                        {
                            for (int i = 0; i < tran.childCount; i++)
                            {
                                Transform child = tran.GetChild(i);
                                if (child != null)
                                {
                                    // Passes true so that grandchildren and deeper levels are
                                    // covered as well.
                                    SetLayer(child.gameObject, layerId,tagName, true);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
            }
        }
        /// <summary>
        /// A null or empty argument keeps the current value. For example, passing null for every
        /// argument except photoWallTagName changes only the photo-wall tag.
        /// </summary>
        public void InitTagAndLayer(string imageLayerName, string frameRootLayerName, string frameLayerName, string imageTagName, string imageFrameTagName,
            string photoWallLayerName,string photoWallItemLayerName, string photoWallTagName)
        {
            if (!string.IsNullOrEmpty(imageLayerName)) { _imageLayerName = imageLayerName; }
            if (!string.IsNullOrEmpty(frameRootLayerName)) { _frameRootLayerName = frameRootLayerName; }
            if (!string.IsNullOrEmpty(frameLayerName)) { _frameLayerName = frameLayerName; }
            if (!string.IsNullOrEmpty(imageTagName)) { _imageTagName = imageTagName; }
            if (!string.IsNullOrEmpty(imageFrameTagName)) { _imageFrameTagName = imageFrameTagName; }
            if (!string.IsNullOrEmpty(photoWallLayerName)) { _photoWallLayerName = photoWallLayerName; }
            if (!string.IsNullOrEmpty(photoWallItemLayerName)) { _photoWallItemLayerName = photoWallItemLayerName;}
            if (!string.IsNullOrEmpty(photoWallTagName)) { _photoWallTagName = photoWallTagName; }
        }
    }
}
