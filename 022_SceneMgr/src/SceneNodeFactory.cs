/*
 * Maps a SceneNodeType to the SceneNode subclass that loads it. Cameras get a CameraNode, plain
 * models, particles and skeletal models a DefaultNode, Unity scenes a UnitySceneNode, 3DP links
 * and copies a RootNode, and empty or light-map entries an EmptyNode. Every other listed content
 * type goes to CustomTypeNode, which looks up a custom factory for it.
 */
using System;
using UnityEngine;

namespace SceneMgr
{
    static class SceneNodeFactory
    {
        #region Public Method
        public static SceneNode CreateSceneNode(SceneNodeType type)
        {
            SceneNode node = null;
            switch (type)
            {
                case SceneNodeType.Camera:
                    node = new CameraNode(type);
                    break;
                case SceneNodeType.Model:
                case SceneNodeType.Partical:
                case SceneNodeType.SkeletalModel:
                    node = new DefaultNode(type);
                    break;
                case SceneNodeType.Unknown:
                case SceneNodeType.VoxelTerrain:
                case SceneNodeType.Environment:
                case SceneNodeType.Animal:
                case SceneNodeType.Character:
                case SceneNodeType.Effect:
                case SceneNodeType.GUI:
                case SceneNodeType._3DPPT:
                case SceneNodeType.Panorama:
                case SceneNodeType.MultiPrecisionScene:
                case SceneNodeType.MultiPrecisionModel:
                case SceneNodeType.Shoe:
                case SceneNodeType.PDF:
                case SceneNodeType.PostEffect:
                case SceneNodeType.EPub:
                case SceneNodeType.Module:
                case SceneNodeType.Instance:
                case SceneNodeType.PartScene:
                    // Unknown is routed here too, so an untyped node can still find a factory from
                    // its downloaded file name.
                    node = new CustomTypeNode(type);
                    break;
                case SceneNodeType.UnityScene:
                    node = new UnitySceneNode(type);
                    break;
                case SceneNodeType.Link3DP:
                case SceneNodeType.Copy3DP:
                    node = new RootNode(type);
                    break;
                case SceneNodeType.Empty:
                case SceneNodeType.LightMap:
                    node = new EmptyNode(type);
                    break;
                // Types not listed yield null, which callers have to handle.
                default:
                    break;
            }
            return node;
        }
        #endregion Public Method
    }
}
