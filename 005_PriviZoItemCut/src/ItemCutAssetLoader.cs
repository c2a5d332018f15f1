/*
 * Lazily loads the crop shaders from one bundle under the streaming assets folder through the
 * AssetBundleLoader cache. Each shader and material is kept in a static field after its first use,
 * so every caller shares the same Material objects.
 */
using UnityEngine;
using System.IO;

namespace PriviZo.ItemCut{
	public class ItemCutAssetLoader {

		protected static AssetBundle _abAssetsBundle = null;

		protected static Shader _stencilMaskShader;
		protected static Material _stencilObjectMat;
		protected static Material _stencilObjectResultMat;

		public static AssetBundle ABAssetsBundle{
			get{
				if(_abAssetsBundle == null){
					_abAssetsBundle = AssetBundleLoader.Instance.LoadAssetBundle(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/ItemCutComponent/imagecutshader.ab"));
				}
				return _abAssetsBundle;
			}
		}

		public static Shader StencilMaskShader{
			get{
				if(_stencilMaskShader == null){
					_stencilMaskShader = ABAssetsBundle.LoadAsset<Shader>("UnlitStencilMask.shader");
				}
				return _stencilMaskShader;
			}
		}

		public static Material StencilObjectMat{
			get{
				if(_stencilObjectMat == null){
					_stencilObjectMat = new Material(ABAssetsBundle.LoadAsset<Shader>("StencilObject.shader"));
					// Set only once, when the material is built; because the material is shared,
					// any later change to these values affects every user of it.
					_stencilObjectMat.SetFloat("_bwBlend", 0.6f);
					_stencilObjectMat.SetFloat("_Alph", 0.4f);
				}
				return _stencilObjectMat;
			}
		}

		public static Material StencilObjectResultMat{
			get{
				if(_stencilObjectResultMat == null){
					_stencilObjectResultMat = new Material(ABAssetsBundle.LoadAsset<Shader>("StencilResultObject.shader"));
				}
				return _stencilObjectResultMat;
			}
		}
	}
}
