/*
 * Static helpers for hierarchy lookups, activation toggles, an MD5 hex digest, field-by-field
 * equality checks for gradients, textures and colors, a reflection-based field copy, angle
 * wrapping and tag and layer assignment. The name searches descend depth first through a
 * GameObject's children, and the activation helpers report whether anything actually changed.
 * Screen points are remapped through the text camera's ViewCanvasComp when one is present. The
 * class keeps no state of its own; the settings it reads come from Text3DSetting.
 */
using System;
using System.Linq;
using System.Text;
using UnityEngine;
using System.Security.Cryptography;
using CanvasPlugin;

namespace PriviZo.FlyingText3D
{
    /// <summary>
    /// 工具类
    /// </summary>
    public class Tools
    {
        /// <summary>
        /// 查找物体在子集中寻找物体
        /// </summary>
        /// <param name="_target"></param>
        /// <param name="_childName"></param>
        /// <returns></returns>
        public static Transform FindDeepChild(GameObject _target, string _childName,bool includeInactive = true)
        {
            Transform resultTrs = null;
            // Transform.Find checks only the direct children, and it also accepts a
            // slash-separated path. Only on a miss does the loop recurse into each child in order,
            // so the result is the first match in depth-first order. For example, a match deep
            // inside the first child's subtree is returned before a grandchild under the second
            // child.
            resultTrs = _target.transform.Find(_childName);
            if (resultTrs == null)
            {
                foreach (Transform trs in _target.transform)
                {
                    // With includeInactive false, a child whose own activeSelf is false is neither
                    // searched nor descended into. The Transform.Find call at each level still
                    // returns a matching direct child whatever its active state.
                    if (!includeInactive)
                    {
                        if (!trs.gameObject.activeSelf)
                        {
                            continue;
                        }
                    }

                    resultTrs = FindDeepChild(trs.gameObject, _childName, includeInactive);
                    if (resultTrs != null)
                        return resultTrs;
                }
            }
            return resultTrs;
        }

        /// <summary>
        /// Returns null both when no descendant has the name and when the found object has no
        /// component of type T, so a caller can't tell the two cases apart.
        /// </summary>
        public static T FindDeepChildComp<T>(GameObject _target, string _childName, bool includeInactive = true) where T : Component
        {
            Transform resultTrs = FindDeepChild(_target, _childName, includeInactive);
            if (resultTrs != null)
            {
                return resultTrs.gameObject.GetComponent<T>();
            }
            return default(T);
        }

        /// <summary>
        /// Unlike the name-based search, GetComponentInChildren also checks the target object
        /// itself before its descendants. A null target yields null here instead of failing.
        /// </summary>
        public static T FindDeepChildCompSys<T>(GameObject _target, bool includeInactive = true) where T : Component
        {
            if (_target == null)
            {
                return default(T);
            }
            return _target.transform.GetComponentInChildren<T>(includeInactive);
        }

        /// <summary>
        /// Returns true only when the call actually flipped the object's own active flag. A null
        /// component, or one already in the requested state, gives false and changes nothing. The
        /// comparison uses activeSelf, so an object that is inactive only because of its parent
        /// still counts as active here.
        /// </summary>
        public static bool SetActive(Component com, bool active = true)
        {
            if (com != null)
            {
                if (com.gameObject.activeSelf != active)
                {
                    com.gameObject.SetActive(active);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Same contract as the Component overload, applied to the GameObject directly.
        /// </summary>
        public static bool SetActive(GameObject g, bool active = true)
        {
            if (g != null)
            {
                if (g.activeSelf != active)
                {
                    g.SetActive(active);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Hashes the UTF-8 bytes of the string and writes each of the 16 digest bytes as two
        /// lowercase hex digits, giving a 32-character string; for example, a digest byte of 10
        /// becomes "0a". A null string throws inside Encoding.GetBytes.
        /// </summary>
        public static string StrToMD5(string str)
        {
            var bytes = Encoding.UTF8.GetBytes(str);
            MD5 md5 = new MD5CryptoServiceProvider();
            byte[] md5Bytes = md5.ComputeHash(bytes);
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < md5Bytes.Length; i++)
            {
                sb.Append(md5Bytes[i].ToString("x2"));
            }
            return sb.ToString().ToLower();
        }

        /// <summary>
        /// 在必要时转换点坐标
        /// </summary>
        /// <param name="screenPoint"></param>
        /// <returns></returns>
        internal static Vector2 CorrectScreenPoint(Vector2 screenPoint)
        {
            // The point is remapped only when the text camera exists and carries a ViewCanvasComp,
            // and the remapping uses the full screen size. Otherwise the input is returned
            // unchanged.
            var camera = Text3DSetting.TextCamera;
            if (camera != null)
            {
                var comp = camera.gameObject.GetComponent<ViewCanvasComp>();
                if (comp != null) {
                    screenPoint = comp.GetMousePosByCurView(screenPoint.x, screenPoint.y, Screen.width, Screen.height);
                }
            }
            return screenPoint;
        }

        internal static void DestroyChild(Transform tran)
        {
            if (tran != null)
            {
                // Walks from the last child down to index 0. Each child is detached before
                // Destroy, which only takes effect at the end of the frame, so the parent's child
                // count drops at once. Counting down keeps the indices of the remaining children
                // valid.
                int index = tran.childCount - 1;
                while (index >= 0)
                {
                    var child = tran.GetChild(index);
                    child.parent = null;
                    GameObject.Destroy(child.gameObject);
                    index--;
                }
            }
        }

        internal static bool EqualGradientColor(GradientColor compare1, GradientColor compare2)
        {
            bool equal = false;
            // Gradients match only when their angles are equal, they hold the same number of
            // aperture stops, and each stop at the same index has an identical color and position.
            // Stops are compared in list order, not sorted. Two gradients with no stops never
            // enter the loop, so the flag stays at its initial false.
            if (compare1.angle == compare2.angle && compare1.aperture.Count == compare2.aperture.Count)
            {
                for (int index = 0; index < compare2.aperture.Count; index++)
                {
                    // The first mismatched stop resets the flag and ends the loop, so earlier
                    // matching stops can't hide it.
                    if (Tools.EqualColor(compare1.aperture[index].color, compare2.aperture[index].color)
                        && compare1.aperture[index].position == compare2.aperture[index].position)
                    {
                        equal = true;
                    }
                    else
                    {
                        equal = false;
                        break;
                    }
                }
            }

            return equal;
        }

        internal static bool EqualTexture(FillingTexture compare1, FillingTexture compare2)
        {
            // Two textures count as equal when alpha and path match exactly; the path comparison
            // is ordinal and case-sensitive.
            return compare1.alpha == compare2.alpha
                && compare1.path == compare2.path;
        }

        public static bool EqualColor(Color32 color1, Color32 color2)
        {
            // Compares all four channels byte by byte. Color values passed in are converted to
            // Color32 first, so shades that round to the same bytes compare equal.
            return color1.r == color2.r && color1.g == color2.g && color1.b == color2.b && color1.a == color2.a;
        }

        [Obsolete("Please use Transform.IsChildOf(Transform parent) replace.")]
        internal static bool IsParent(Transform parent, Transform child)
        {
            // The walk starts at child.parent, so a transform is never reported as its own parent,
            // whereas Transform.IsChildOf returns true for the same transform. A null argument on
            // either side gives false.
            if (parent != null && child != null)
            {
                Transform tran = child.parent;
                while (tran != null)
                {
                    if (tran == parent)
                    {
                        return true;
                    }
                    tran = tran.parent;
                }
            }

            return false;
        }

        internal static void SetTagLayer(GameObject obj)
        {
            // Does nothing unless Text3DSetting.CanSetTagAndLayer is set. Unity throws when the
            // assigned tag is not defined in the project's tag list.
            if (Text3DSetting.CanSetTagAndLayer && obj != null)
            {
                obj.tag = Text3DSetting.TextTag;
                obj.layer = LayerID.LayerText3D;
            }
        }

        /// <summary>
        /// 复制对象类
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        internal static T CopyField<T>(T from, T to) where T : new()
        {
            // Copies, by reflection, every public and non-public field found on the compile-time
            // type T rather than the runtime type; GetFields does not return private fields
            // declared in base classes. Values are assigned as they are, so reference-type fields
            // end up shared by both objects. When either argument is null, to is returned
            // untouched.
            if (from != null && to != null)
            {
                Type type = typeof(T);
                var find = type.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
                for (int index = 0; index < find.Length; index++)
                {
                    find[index].SetValue(to, find[index].GetValue(from));
                }
            }

            return to;
        }

        internal static float RegularAngle(float angle)
        {
            // Wraps the angle by adding or subtracting 360 until it lies in [0, 360): 450 becomes
            // 90, -90 becomes 270, and 720 takes two steps to reach 0. Each step recurses once, so
            // very large magnitudes recurse many times.
            if (angle >= 360)
            {
                angle -= 360;
                angle = RegularAngle(angle);
            }
            else if (angle < 0)
            {
                angle += 360;
                angle = RegularAngle(angle);
            }

            return angle;
        }

        internal static bool IsClockwise90(Attribute txtAttribute)
        {
            // True for a rotation of about (0, 0, 90) in any equivalent z form, since a z of -270
            // or 450 wraps to 90 first. The x and y values are not wrapped, so 360 on either axis
            // fails the test.
            return Mathf.Approximately(0, txtAttribute.localRotation.x)
                && Mathf.Approximately(0, txtAttribute.localRotation.y)
                && Mathf.Approximately(90, RegularAngle(txtAttribute.localRotation.z));
        }
    }
}
