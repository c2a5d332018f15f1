/*
 * Loads PostProcessingProfile assets out of asset bundles and sets them on cameras'
 * PostProcessingBehaviour components, adding the component when a camera lacks one. Initialize
 * stores the scene camera that LoadPostProcessing targets, while ApplyPostProcessing takes any
 * camera. Every load goes through LoadProfile, which keeps each opened bundle in a dictionary for
 * the manager's lifetime. Release takes the scene camera's profile off, unloads every bundle with
 * its loaded assets and forgets the camera.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.PostProcessing;

namespace PostProcessingPlugin
{
    /// <summary>
    /// A scene's post-processing: its profile is loaded from the scene's bundle (PPABName under PPABPath) and
    /// set on a camera's PostProcessingBehaviour, or taken off again. Each bundle is loaded once.
    /// </summary>
    public class PostProcessingManager
    {
        public string PPABPath { get; set; }

        public string PPABName { get; set; }

        private Camera _sceneCam;
        /// <summary>
        /// Keyed by the combined path. A failed load is stored as null, so that path is not tried
        /// again and each later call logs the error again.
        /// </summary>
        private readonly Dictionary<string, AssetBundle> _bundles = new Dictionary<string, AssetBundle>();

        public void Initialize(Camera sceneCam)
        {
            _sceneCam = sceneCam;
        }

        public void Release()
        {
            // The profile comes off before Unload(true) destroys the assets loaded from the
            // bundles. Only the scene camera is cleared; cameras set through ApplyPostProcessing
            // keep theirs.
            DisapplyPostProcessing(null, _sceneCam);
            foreach (var bundle in _bundles.Values)
            {
                if (bundle != null)
                {
                    bundle.Unload(true);
                }
            }
            _bundles.Clear();
            _sceneCam = null;
        }

        /// <summary>
        /// Loads the profile named assetName from the bundle and sets it on the scene camera; the callback is
        /// told whether it loaded, with the profile.
        /// </summary>
        public void LoadPostProcessing(string abPath, string abName, string assetName, Action<bool, PostProcessingProfile> callback)
        {
            PostProcessingProfile profile = LoadProfile(abPath, abName, assetName);
            // Before Initialize, or after Release, the profile still loads and reaches the
            // callback but is set on no camera.
            if (profile != null && _sceneCam != null)
            {
                GetOrAddPPTComponent(_sceneCam).profile = profile;
            }
            if (callback != null)
            {
                callback(profile != null, profile);
            }
        }

        public void ApplyPostProcessing(string abPath, string abName, string assetName, Camera cam)
        {
            PostProcessingProfile profile = LoadProfile(abPath, abName, assetName);
            if (profile != null && cam != null)
            {
                GetOrAddPPTComponent(cam).profile = profile;
            }
        }

        public void DisapplyPostProcessing(string assetName, Camera cam)
        {
            if (cam != null)
            {
                PostProcessingBehaviour behaviour = cam.GetComponent<PostProcessingBehaviour>();
                if (behaviour != null)
                {
                    // Only the profile is cleared; the component stays on the camera for the next
                    // apply.
                    behaviour.profile = null;
                }
            }
        }

        public PostProcessingBehaviour GetOrAddPPTComponent(Camera cam)
        {
            if (cam == null)
            {
                return null;
            }
            PostProcessingBehaviour behaviour = cam.GetComponent<PostProcessingBehaviour>();
            if (behaviour == null)
            {
                behaviour = cam.gameObject.AddComponent<PostProcessingBehaviour>();
            }
            return behaviour;
        }

        private PostProcessingProfile LoadProfile(string abPath, string abName, string assetName)
        {
            if (string.IsNullOrEmpty(abName))
            {
                return null;
            }
            // A null abPath leaves abName relative to the working directory; for example, (null,
            // "fx") gives the path "fx".
            string path = Path.Combine(abPath ?? string.Empty, abName);
            AssetBundle bundle;
            if (!_bundles.TryGetValue(path, out bundle))
            {
                bundle = AssetBundle.LoadFromFile(path);
                _bundles[path] = bundle;
            }
            if (bundle == null)
            {
                Debug.LogError("PostProcessing bundle not found: " + path);
                return null;
            }
            return bundle.LoadAsset<PostProcessingProfile>(assetName);
        }
    }
}
