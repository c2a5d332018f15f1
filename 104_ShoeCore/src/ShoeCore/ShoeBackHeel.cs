/*
 * Drives two blend shapes on the heel's skinned mesh. Each setter passes its value and a fixed
 * morph slot (0 or 1) to SetHeightBlendShape. That method gets the shape name from the JSON config
 * for this type and slot, then sets the weight to the value times 100.
 */
namespace ShoeCore
{
	public class ShoeBackHeel:ShoePart
	{
		public override string LocalName
		{
			get { return "后跟"; }
		}

		[CanModify(LocalName = "前端宽度", index = 0)]
		public float H_Width
		{
			set{ SetHeightBlendShape (value, 0); }
		}

		[CanModify(LocalName = "后端宽度", index = 1)]
		public float H_FB
		{
			set{ SetHeightBlendShape (value, 1); }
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
			// A name the mesh does not contain only logs a warning. Otherwise 0.5, for example,
			// becomes a weight of 50.
			if(index == -1)
				UnityEngine.Debug.LogWarningFormat("The part {0} has not This Type BlendShape", GetType().ToString());
			else
				partIns.SetBlendShapeWeight(index, val * 100);
		}
	}
}
