/*
 * Holds one skin compensation entry: three bone names, a type, a dmapname, vertex positions and an
 * angle range; CopyData copies all of them from another entry.
 */
using UnityEngine;
namespace HDAvatarEditer{
	public struct	SkinCompensationInfo
    {
        public string boneName1;
        public string boneName2;
        public string boneName3;
        public string type;

        public string dmapname;


        public Vector3[] vertices;
        public float minAngle;
        public float maxAngle;

        public void CopyData(SkinCompensationInfo info)
        {
            boneName1 = info.boneName1;
            boneName2 = info.boneName2;
            boneName3 = info.boneName3;
            type = info.type;
            dmapname = info.dmapname;

            // The vertex array is shared rather than cloned, and a null source array keeps this
            // entry's current one.
            if(info.vertices != null)
            {
                vertices = info.vertices;
            }

            minAngle = info.minAngle;
            maxAngle = info.maxAngle;
        }
      

    }
}
