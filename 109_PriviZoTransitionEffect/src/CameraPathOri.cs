/*
 * Copies a CameraPath's orientations, control point positions, Bezier handles and speeds at
 * construction, so CameraPathManager can rebuild and replay the path from these original values
 * every time.
 */
using UnityEngine;

namespace PriviZo.TransitionEffect
{
    public class CameraPathOri
    {
        /// <summary>
        /// eulerAngles is indexed by orientation point, worldPosition and the handle arrays by
        /// control point, and speeds by speed point; the three counts can differ.
        /// </summary>
        public Vector3[] eulerAngles;
        public Vector3[] worldPosition;
        public Vector3[] pointsForwardCtrlPoints;
        public Vector3[] pointsBackwardCtrlPoints;
        public float[] speeds;
        public bool[] splitCtrlPoint;

        public CameraPathOri(CameraPath camPath)
        {
            // With a null path every array stays null.
            if (camPath == null)
            {
                return;
            }
            CameraPathOrientationList orientationList = camPath.orientationList;
            //set initial eulerAngles
            eulerAngles = new Vector3[orientationList.numberOfPoints];
            for (int i = 0; i < eulerAngles.Length; i++)
            {
                Vector3 euAngle = orientationList[i].rotation.eulerAngles;
                eulerAngles[i] = new Vector3(euAngle.x, euAngle.y, euAngle.z);
            }
            //set initial position
            worldPosition = new Vector3[camPath.numberOfPoints];
            speeds = new float[camPath.speedList.numberOfPoints];

            bool bBezeir = camPath.interpolation == CameraPath.Interpolation.Bezier;
            // The handle arrays and splitCtrlPoint exist only for Bezier paths and stay null
            // otherwise.
            if (bBezeir)
            {
                pointsForwardCtrlPoints = new Vector3[camPath.numberOfPoints];
                pointsBackwardCtrlPoints = new Vector3[camPath.numberOfPoints];
                splitCtrlPoint = new bool[camPath.numberOfPoints];
            }

            for (int i = 0; i < camPath.numberOfPoints; i++)
            {
                CameraPathControlPoint ctrPoint = camPath[i];

                // Vector3 is a struct, so the stored values do not follow later edits to the path.
                worldPosition[i] = new Vector3(ctrPoint.worldPosition.x, ctrPoint.worldPosition.y, ctrPoint.worldPosition.z);
                if (bBezeir)
                {
                    splitCtrlPoint[i] = camPath[i].splitControlPoints;

                    Vector3 forwardCtrPoint = ctrPoint.forwardControlPointLocal;
                    pointsForwardCtrlPoints[i] = new Vector3(forwardCtrPoint.x, forwardCtrPoint.y, forwardCtrPoint.z);
                    // A backward handle is stored only when the point keeps separate handles;
                    // other entries stay at zero.
                    if (splitCtrlPoint[i])
                    {
                        Vector3 backwardCtrlPoint = ctrPoint.backwardControlPointLocal;
                        pointsBackwardCtrlPoints[i] = new Vector3(backwardCtrlPoint.x, backwardCtrlPoint.y, backwardCtrlPoint.z);
                    }
                }
            }

            for (int i = 0; i < camPath.speedList.numberOfPoints; ++i)
            {
                speeds[i] = camPath.speedList[i].speed;
            }
        }
    } 
}
