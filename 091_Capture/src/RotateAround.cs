using UnityEngine;
using LitJson;

namespace Capture
{
	public class RotateAround : MonoBehaviour {
		public float RotateAngle = 5f;
		public Transform Axis;

		// Use this for initialization
		void Start () {
        
		}
		
		// Update is called once per frame
		void Update () {
			// Orbits Axis around world up by RotateAngle degrees every frame, so the orbit speed
			// depends on frame rate.
			transform.RotateAround (Axis.transform.position,Vector3.up,RotateAngle);
		}

	}
}
