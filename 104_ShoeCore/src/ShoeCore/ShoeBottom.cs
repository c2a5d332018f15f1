/*
 * Drives a single length blend shape on the sole's skinned mesh from its setter. It sets the
 * shape's weight to the value times 100, then reports the same weight and shape name to the
 * current shoe from ShoeMaster. A missing mesh or shape only logs a warning.
 */
using UnityEngine;

namespace ShoeCore
{
	public class ShoeBottom : ShoePart
	{
		[CanModify(LocalName = "鞋底长度", index = 0)]
		public float D_Length
		{
			set {SetHeightBlendShape(value, 0);}
		}

		public override string LocalName
		{
			get { return "鞋底"; }
		}

		/// <summary>
		///设置Y,Z轴向高度
		/// </summary>
		private void SetHeightBlendShape(float val, int morphIndex)
		{
			if (partIns == null) 
			{
				UnityEngine.Debug.LogWarningFormat ("没有对应部件：{0}", LocalName);
				return;
			}

			string blendShapeStr = JsonConfigManager.singleton.GetShoePartMorphNameByType (GetType (), morphIndex);

			int index = partIns.sharedMesh.GetBlendShapeIndex (blendShapeStr);
			if(index == -1)
				UnityEngine.Debug.LogWarningFormat("The part:{0} has not This Type BlendShape:{1}", GetType().ToString(), blendShapeStr);
			else
			{
				partIns.SetBlendShapeWeight(index, val * 100);
				// Runs only after the shape was found and set. The value passed is the scaled
				// weight, so 0.3 becomes 30.
				ShoeMaster.singleton.GetCurrentShoe ().RefreshAddtiveMorphValue (blendShapeStr, val * 100);
			}
		}
	}
}
