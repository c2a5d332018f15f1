/*
 * Holds a copy of a Unity camera's transform, lens, viewport and matrix values taken at one
 * moment, and converts points between world and screen space from those copies. SaveCameraData
 * fills the fields, either from the constructor or from later calls. WorldToScreenPoint and
 * ScreenToWorldPoint read only the stored matrices and pixelRect, so their results reflect the
 * camera as it was when last saved, not as it is now.
 */
using UnityEngine;

namespace ImageBgComponent
{
    public class CameraData
    {
        public Vector3 position;

        public Quaternion rotation;

        public Vector3 scale;

        public Vector3 right;

        public Vector3 up;

        public Vector3 forward;

        public float fov;

        public float aspect;

        public Matrix4x4 worldToCameraMatrix;

        public Matrix4x4 projectionMatrix;

        public Matrix4x4 cameraToWorldMatrix;

        public Rect rect;

        public float pixelHeight;

        public float pixelWidth;

        public Rect pixelRect;

        /// <summary>
        /// Six frustum planes from GeometryUtility at save time; CustomCamera.GetValidCameraData
        /// may replace them with planes built from a mixed matrix.
        /// </summary>
        public Plane[] planes;

        public float depth;

        public bool orthographic;

        public CameraClearFlags clearFlags;

        public float orthographicSize;

        public float nearClipPlane;

        public float farClipPlane;

        public int cullingMask;

        public CameraData()
        {
        }

        public CameraData(Camera cam)
        {
            SaveCameraData(cam);
        }

        public void SaveCameraData(Camera cam)
        {
            // A null camera leaves every field as it was, so a default-constructed instance keeps
            // its zero values.
            if (!(cam == null))
            {
                position = cam.transform.position;
                rotation = cam.transform.rotation;
                scale = cam.transform.localScale;
                right = cam.transform.right;
                forward = cam.transform.forward;
                up = cam.transform.up;
                fov = cam.fieldOfView;
                aspect = cam.aspect;
                worldToCameraMatrix = cam.worldToCameraMatrix;
                projectionMatrix = cam.projectionMatrix;
                cameraToWorldMatrix = cam.cameraToWorldMatrix;
                rect = cam.rect;
                pixelHeight = cam.pixelHeight;
                pixelWidth = cam.pixelWidth;
                pixelRect = cam.pixelRect;
                planes = GeometryUtility.CalculateFrustumPlanes(cam);
                depth = cam.depth;
                orthographic = cam.orthographic;
                clearFlags = cam.clearFlags;
                orthographicSize = cam.orthographicSize;
                nearClipPlane = cam.nearClipPlane;
                farClipPlane = cam.farClipPlane;
                cullingMask = cam.cullingMask;
            }
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 result = default(Vector3);
            // Moves the point to camera space; Unity cameras look down negative Z, so the negated
            // z is a positive distance for points in front.
            position = worldToCameraMatrix.MultiplyPoint(position);
            result.z = 0f - position.z;
            // MultiplyPoint divides by w, giving normalized coordinates in -1..1; with pixelRect
            // (0,0,1920,1080), x = 0 maps to (0+1)*1920/2 = 960.
            position = projectionMatrix.MultiplyPoint(position);
            Vector2 vector = new Vector2(pixelRect.width, pixelRect.height);
            result.x = (position.x + 1f) * vector.x / 2f;
            result.y = (position.y + 1f) * vector.y / 2f;
            result.x += pixelRect.x;
            result.y += pixelRect.y;
            return result;
        }

        public Vector3 ScreenToWorldPoint(Vector3 screenPoint)
        {
            Matrix4x4 matrix4x = projectionMatrix * worldToCameraMatrix;
            Matrix4x4 inverse = matrix4x.inverse;
            Vector3 vector = screenPoint;
            vector.x -= pixelRect.x;
            vector.y -= pixelRect.y;
            // Reverses the mapping above: pixel 960 in a 1920-wide rect at x 0 becomes
            // 2*960/1920-1 = 0.
            vector.x = 2f * vector.x / (float)pixelRect.width - 1f;
            vector.y = 2f * vector.y / (float)pixelRect.height - 1f;
            // Normalized depth comes from projecting a camera-space point at distance z straight
            // ahead, so the inverse lands at that distance from the camera.
            float z = projectionMatrix.MultiplyPoint(new Vector3(0f, 0f, 0f - screenPoint.z)).z;
            vector.z = z;
            vector = inverse.MultiplyPoint(vector);
            return vector;
        }
    }

}
