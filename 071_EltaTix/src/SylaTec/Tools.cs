using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;

namespace SylaTec
{
    /// <summary>
    /// The editor's small helpers: the camera's view corners at a distance, a UI rectangle's corners on the
    /// screen, the UI under the mouse, a field-by-field copy, and a file copy that reports its progress.
    /// </summary>
    public static class Tools
    {
        /// <summary>
        /// The corners of the view of a camera at that pose, field of view and aspect, the distance in front of it:
        /// upper left, upper right, lower left, lower right.
        /// </summary>
        public static Vector3[] GetCorners(Transform camera, float fieldOfView, float aspect, float distance)
        {
            float height = distance * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float width = height * aspect;
            Vector3 center = camera.position + camera.forward * distance;
            return new[]
            {
                center - camera.right * width + camera.up * height,
                center + camera.right * width + camera.up * height,
                center - camera.right * width - camera.up * height,
                center + camera.right * width - camera.up * height
            };
        }

        /// <summary>
        /// Two of a UI rectangle's corners (by GetWorldCorners' order: lower left, upper left, upper right, lower
        /// right) in screen pixels as the camera shows them.
        /// </summary>
        public static Vector3[] GetCornersScreenPos(RectTransform target, Camera camera, int first, int second)
        {
            var corners = new Vector3[4];
            target.GetWorldCorners(corners);
            return new Vector3[]
            {
                RectTransformUtility.WorldToScreenPoint(camera, corners[first]),
                RectTransformUtility.WorldToScreenPoint(camera, corners[second])
            };
        }

        /// <summary>
        /// The UI objects under the mouse, nearest first.
        /// </summary>
        public static List<RaycastResult> GetPointerOverUIObject()
        {
            var results = new List<RaycastResult>();
            if (EventSystem.current != null)
            {
                var eventData = new PointerEventData(EventSystem.current) { position = Input.mousePosition };
                EventSystem.current.RaycastAll(eventData, results);
            }
            return results;
        }

        /// <summary>
        /// Copies every field of T from one object onto the other; nothing when either is null.
        /// </summary>
        public static T CopyField<T>(T from, T to)
        {
            if (from != null && to != null)
            {
                foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
                {
                    field.SetValue(to, field.GetValue(from));
                }
            }
            return to;
        }

        /// <summary>
        /// Copies a file in blocks of bufferSize bytes, telling progress (0 to 1) after each block and then
        /// whether it was copied.
        /// </summary>
        public static void CopyFile(string fromPath, string toPath, int bufferSize, Action<float> progress, Action<bool> result)
        {
            bool copied = false;
            try
            {
                using (var source = new FileStream(fromPath, FileMode.Open, FileAccess.Read))
                using (var target = new FileStream(toPath, FileMode.Create, FileAccess.Write))
                {
                    var buffer = new byte[Math.Max(1, bufferSize)];
                    long total = source.Length, done = 0;
                    int read;
                    while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        target.Write(buffer, 0, read);
                        done += read;
                        if (progress != null)
                        {
                            progress(total > 0 ? (float)done / total : 1f);
                        }
                    }
                }
                copied = true;
            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
            }
            if (result != null)
            {
                result(copied);
            }
        }
    }
}
