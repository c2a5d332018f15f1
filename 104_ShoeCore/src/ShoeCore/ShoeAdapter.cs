using UnityEngine;

namespace ShoeCore {
	/// <summary>
	/// Base adapter the host application subclasses; every member here returns a neutral default so
	/// the editor runs without a host override.
	/// </summary>
	public class ShoeAdapter {
		/// <summary>
		/// s the get main camera.
		/// </summary>
		/// <returns>The get main camera.</returns> 
		public virtual Camera GetMainCamera() {
			return Camera.main;
		}

		//DONT USE IT!
		public virtual int GetCurrentSelectSubMeshIndex() {
			return -1;
		}

		//FBX ExportHelper , just for winform
		public virtual bool ExportGameObjToFBX(GameObject gameObj, string newPath, bool copyMaterials = true, bool copyTextures = true) {
			return false;
		}

		//Shoe Select Texture filepath
		public virtual string[] OpenDialog() {
			return null;
		}

		//Adapter ShoeEditExtension
		public virtual ShoeEventExtension CreateExtension() {
			return new ShoeEventExtension();
		}
        
    }
}
