/*
 * Declares the callback signatures for scene, package and node events. The public delegates hand
 * out SceneNodeDescriptor or Scene objects, while the internal ones carry the SceneNode itself;
 * SceneUtil.SceneNode2Descriptor can wrap one as the other.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SceneMgr
{
    public delegate void ActorCreateProgress(float progress);

    public delegate void ActorCreated(GameObject obj, bool isSuccess);

    /// <summary>
    /// The false argument makes any use of this delegate a compiler warning, not an error.
    /// </summary>
    [Obsolete("临时开放的序列化开始事件", false)]
    public delegate void BeforeSerialzationEvent();

    public delegate void ChildEvent(SceneNodeDescriptor parent, SceneNodeDescriptor child);

    public delegate void CompressFinishEvent(bool isSuccess);

    public delegate void CreateDeleteSceneEvent(string guid);

    public delegate void DefaultSceneEvent();

    public delegate void DownloadAssetFinished(bool isSuccess);

    public delegate void DownloadAssetProgressUpdated(float progress);

    /// <summary>
    /// Internal counterpart of ChildEvent, passing raw SceneNode instances instead of descriptors.
    /// </summary>
    internal delegate void InternalChildEvent(SceneNode parent, SceneNode child);

    internal delegate void InternalCreateEvent(SceneNode sceneNode);

    internal delegate void InternalDeleteEvent(SceneNode sceneNode);

    internal delegate void InternalLoadSaveEvent(SceneNode sceneNode, bool isSuccess);

    internal delegate void InternalProgressEvent(SceneNode sceneNode);

    /// <summary>
    /// Reports a change as a property name plus an untyped value, so a handler must cast the value
    /// itself.
    /// </summary>
    internal delegate void InternalPropertyChangedsEvent(string propertyName, object value);

    internal delegate void InternalUnloadEvent(SceneNode sceneNode);

    public delegate void LoadPackageEvent(bool isSuccess, List<Scene> scenes);

    public delegate void LoadSavePackageEvent(bool isSuccess);

    public delegate void LoadSaveSceneEvent(Scene scene, bool isSuccess);

    public delegate void LoadSceneProgressEvent(Scene scene);

    public delegate void PackageProgressEvent(float progress);

    public delegate void SavePackageAsEvent(string resID, bool bSuccess);

    /// <summary>
    /// Carries the full descriptor, unlike SceneNodeDeleteEvent, which gets only the guid string.
    /// </summary>
    public delegate void SceneNodeBeginDeleteEvent(SceneNodeDescriptor sceneNode);

    public delegate void SceneNodeCreateEvent(SceneNodeDescriptor sceneNode);

    /// <summary>
    /// Only the guid is passed, so a handler cannot reach the node's data through this event.
    /// </summary>
    public delegate void SceneNodeDeleteEvent(string guid);

    public delegate void SceneNodeLoadSaveEvent(SceneNodeDescriptor sceneNode, bool isSuccess);

    public delegate void SceneNodeProgressEvent(SceneNodeDescriptor sceneNode);

    public delegate void SceneNodePropertyChangedEvent(string propertyName, object value);

    public delegate void SceneNodeUnloadEvent(SceneNodeDescriptor sceneNode);

    public delegate void UnZipFinishEvent(bool isSuccess);
}
