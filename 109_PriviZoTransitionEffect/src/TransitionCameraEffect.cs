/*
 * Runs the camera image through a material whose "_alpha" value follows a piecewise curve over
 * transition progress. Awake loads the shader from an asset bundle whose path is built from
 * EffectManager.DefaultAssetBundleFolder, so that folder must be set before the component wakes.
 * SetProgress turns progress into _alpha, and OnRenderImage passes that alpha to the material on
 * every rendered frame.
 */
namespace PriviZo.TransitionEffect
{
	using System.Security.Cryptography;
	using UnityEngine;

	public class TransitionCameraEffect : MonoBehaviour
	{
		/// <summary>
		/// The four thresholds are meant to rise in order. If a fade's start equals its end, that
		/// fade becomes a sudden step and never divides by zero.
		/// </summary>
		public float _fadeOutStartProgress = 0.0f;
		public float _fadeOutEndProgress = 0.2f;
		public float _fadeInStartProgress = 0.7f;
		public float _fadeInEndProgress = 0.9f;
		private Material _material;
		private Shader _shader;

		private float _progress;
		/// <summary>
		/// Holds 0 until SetProgress is first called.
		/// </summary>
		private float _alpha;

		private string _shaderPath = "Assets/Resources/Shaders/TransitionEffect/FadingEffect.shader";

		void Awake()
		{
			string abPath = EffectManager.DefaultAssetBundleFolder + "/TransitionEffect/" + "3dppt_transition.ab";
			AssetBundle ab = AssetBundleLoader.Instance.LoadAssetBundle(abPath);
		
			// The project-style asset path serves as the asset name inside the bundle.
			_shader = ab.LoadAsset<Shader>(_shaderPath);
			_material = new Material(_shader);
		}

		//start：场景1，等待显现
		//fadeout start：场景1开始淡出
		//fadeout end：场景1完全消失
		//midprocess：场景2，等待淡入
		//fadein start：场景2开始出现
		//fadein end：场景2完全淡入
		public void SetProgress(float progress)
		{
			if(progress <= _fadeOutStartProgress)
			{
				_alpha = 1;
			}
			else if(progress <= _fadeOutEndProgress)
			{
				// With the defaults, progress 0.1 gives (0.2 - 0.1) / (0.2 - 0.0) = 0.5.
				_alpha = (_fadeOutEndProgress - progress) / (_fadeOutEndProgress - _fadeOutStartProgress);
			}
			else if(progress < _fadeInStartProgress)
			{
				_alpha = 0;
			}
			else if(progress < _fadeInEndProgress)
			{
				// With the defaults, progress 0.8 gives (0.8 - 0.7) / (0.9 - 0.7) = 0.5.
				_alpha = (progress - _fadeInStartProgress) / (_fadeInEndProgress - _fadeInStartProgress);
			}
			else
			{
				_alpha = 1;
			}
		}

		public void SetRenderTexture(RenderTexture renderTexture)
		{
			// The null-conditional skips this when Awake has not created the material.
			_material?.SetTexture("_TargetTex", renderTexture);
		}

		void OnRenderImage(RenderTexture sourceTexture, RenderTexture destTexture)
		{
			if(_material != null)
			{
				_material.SetFloat("_alpha", _alpha);
				Graphics.Blit(sourceTexture, destTexture, _material);
			}
			else
			{
				// Without a material, the frame is copied through unchanged.
				Graphics.Blit(sourceTexture, destTexture);
			}
		}
	}
}
