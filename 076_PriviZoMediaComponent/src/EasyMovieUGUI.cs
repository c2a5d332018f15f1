/*
 * Blurs what a RawImage shows when BlurEffect is on. The mainTexture getter copies the base
 * texture into a cached temporary RenderTexture, runs a VBlurOptimized pass on that copy, and
 * returns the copy in place of the original. The blur component is looked up or added on first
 * use, and its shader is loaded from the bundle at EnvironmentConfig.ABBundlePath. Setting
 * BlurEffect marks the material dirty so that the graphic reads mainTexture again.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PriviZo.MediaComponent
{
	public class EasyMovieUGUI : RawImage
	{
		public bool BlurEffect
		{
			get
			{
				return this._blurEffect;
			}
			set
			{
				this._blurEffect = value;
				// Without this call the graphic keeps its current material and texture until
				// something else dirties it, so the toggle would not show.
				base.SetMaterialDirty();
			}
		}

		public override Texture mainTexture
		{
			get
			{
				Texture result = null;
				result = base.mainTexture;
				this.ApplyBlurEffect(base.gameObject, ref result);
				return result;
			}
		}

		private void ApplyBlurEffect(GameObject obj, ref Texture tex)
		{
			if (this._blur == null)
			{
				this._blur = obj.GetComponent<VBlurOptimized>();
			}
			if (this.BlurEffect && tex != null)
			{
				if (this._blur == null)
				{
					this._blur = obj.AddComponent<VBlurOptimized>();
					string abpath = EnvironmentConfig.ABBundlePath;
					AssetBundle ab = AssetBundleLoader.Instance.LoadAssetBundle(abpath);
					this._blur.blurShader = AssetBundleLoader.Instance.LoadObjFromAB<Shader>(ab, "FastBlur");
				}
				// The temporary texture is reused only while its size matches the source. When the
				// size changes, it is released before a new one is taken.
				if (this._source != null && (this._source.width != tex.width || this._source.height != tex.height))
				{
					RenderTexture.ReleaseTemporary(this._source);
					this._source = null;
				}
				if (this._source == null)
				{
					this._source = RenderTexture.GetTemporary(tex.width, tex.height);
				}
				// The blur runs on this copy and not on the base texture.
				Graphics.Blit(tex, this._source);
				this._blur.OnEffect(this._source);
				tex = this._source;
			}
		}

		private bool _blurEffect = false;

		private VBlurOptimized _blur;

		private RenderTexture _source;
	}
}
