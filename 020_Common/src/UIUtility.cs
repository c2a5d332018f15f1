/*
 * Static helpers for Unity UI: hooking a click listener onto a named child button, finding or
 * adding components, and mapping a pointer event to the character under it in a Text component.
 * The name-based lookups search the target and all its children, inactive ones included, and
 * report no match as false or null.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.Events;
namespace Common
{
    public static class UIUtility
    {
        /// <summary>
        /// Only the first Transform named childName is considered, target included; the search
        /// stops there even if it has no Button or is skipped. With hideInclude false an inactive
        /// match is skipped. Returns true only when the listener was added.
        /// </summary>
        public static bool AddChildBtnListener(Transform target, string childName, UnityAction listener, bool hideInclude = true)
        {
            var result = false;
            if (target != null)
            {
                var btns = target.GetComponentsInChildren<Transform>(true);
                for (int i = 0; i < btns.Length; i++)
                {
                    if (btns[i].name == childName)
                    {
                        if (btns[i].gameObject.activeSelf || hideInclude)
                        {
                            var btn = btns[i].GetComponent<Button>();
                            if (btn != null)
                            {
                                btn.onClick.AddListener(listener);
                                result = true;
                            }
                        }
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Without a target, GameObject.Find looks up the object by name and its T is returned;
        /// with a target, the first T in target or its children whose object has that name is
        /// returned.
        /// </summary>
        public static T FindComponent<T>(string name, GameObject target = null) where T : Component
        {
            T result = null;
            GameObject gp = null;

            if (target == null)
            {
                gp = GameObject.Find(name);

                if (gp != null)
                {
                    result = gp.GetComponent<T>();
                }
            }
            else
            {
                T[] goArr = target.GetComponentsInChildren<T>(true);

                for (int i = 0; i < goArr.Length; i++)
                {
                    if (goArr[i].gameObject.name == name)
                    {
                        result = goArr[i];
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns null for a null target; otherwise the existing T or a newly added one, so
        /// repeated calls add no second copy.
        /// </summary>
        public static T GetOrAddComponent<T>(GameObject target) where T : MonoBehaviour
        {
            T result = null;
            if (target != null)
            {
                result = target.GetComponent<T>();
                if (result == null)
                {
                    result = target.AddComponent<T>();
                }
            }
            return result;
        }


        /// <summary>
        /// Returns 0 when the generator has no lines, characterCountVisible when the pointer is
        /// above or below every line, and -1 when it is on a line but outside every character's
        /// horizontal span.
        /// </summary>
        public static int GetCharacterIndexFromPointer(Text textCmp, UnityEngine.EventSystems.PointerEventData eventData)
        {
            int result = -1;

            Vector2 localPos;
            RectTransform rec = textCmp.rectTransform;
            float fixPixel = textCmp.pixelsPerUnit;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(rec, eventData.position, eventData.pressEventCamera, out localPos);

            var generator = textCmp.cachedTextGenerator;
            if (generator.lineCount == 0)
            {
                result = 0;
            }
            else
            {
                float th = rec.rect.yMax;
                // -2 marks that no line was hit; it then becomes lineCount so the pointer maps to
                // the end of the visible text.
                int curLineIndex = -2;

                for (int i = 0; i < generator.lineCount; i++)
                {
                    float h = generator.lines[i].height / fixPixel;
                    if (localPos.y <= th && localPos.y > (th - h))
                    {
                        curLineIndex = i;
                        break;
                    }
                    th -= h;
                }

                if (curLineIndex == -2)
                {
                    curLineIndex = generator.lineCount;
                }

                if (curLineIndex >= generator.lineCount)
                {
                    result = generator.characterCountVisible;
                }
                else
                {
                    var temp = generator.lines[curLineIndex];

                    int startIndex = temp.startCharIdx;

                    curLineIndex = Mathf.Max(curLineIndex, 0);

                    int endIndex = 0;
                    // A line's characters end where the next line starts; the last line ends at
                    // characterCountVisible.
                    if (curLineIndex + 1 < generator.lines.Count)
                    {
                        endIndex = generator.lines[curLineIndex + 1].startCharIdx;
                    }
                    else
                    {
                        endIndex = generator.characterCountVisible;
                    }

                    for (int j = startIndex; j < endIndex; j++)
                    {
                        // Characters past the visible count are never matched.
                        if (j >= generator.characterCountVisible)
                        {
                            break;
                        }

                        UICharInfo cInfo = generator.characters[j];
                        var pos = cInfo.cursorPos / fixPixel;

                        // A hit needs x between the character's cursor position and its right
                        // edge, both in local units.
                        if (localPos.x >= pos.x && localPos.x <= pos.x + cInfo.charWidth / fixPixel)
                        {
                            result = j;
                            break;
                        }
                    }

                }
            }

            return result;
        }
    }
}
