using UnityEngine;
using LitJson;

namespace Capture
{
	public class RotateSelf : MonoBehaviour
	{
		public float speed = 1;

        bool bRotate = false;

		// Use this for initialization
		void Start()
		{
        }

		// Update is called once per frame
		void Update()
		{
			// Turns about local negative Y at speed degrees per second, independent of frame rate.
			transform.Rotate(new Vector3(0,-1, 0), Time.deltaTime * speed);
		}
	}
}
