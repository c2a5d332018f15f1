/*
 * Finds which link was clicked by matching every <a href=...>...</a> in the raw text and testing
 * whether the click falls inside the laid-out box of any character of the link words. The first
 * hit raises onHrefClick with the href. The target runs up to the first '>', space or line break,
 * and the words run lazily to the next </a>.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A text whose links are written &lt;a href=target&gt;words&lt;/a&gt;: a click on a link's words raises onHrefClick
/// with its target.
/// </summary>
public class LinkImageText : Text, IPointerClickHandler
{
    [Serializable]
    public class HrefClickEvent : UnityEvent<string> { }

    private static readonly Regex s_HrefRegex = new Regex(@"<a href=([^>\n\s]+)>(.*?)(</a>)", RegexOptions.Singleline);

    [SerializeField]
    private HrefClickEvent m_OnHrefClick = new HrefClickEvent();

    public HrefClickEvent onHrefClick
    {
        get { return m_OnHrefClick; }
        set { m_OnHrefClick = value; }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        Vector2 localPoint;
        if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, eventData.position, eventData.pressEventCamera, out localPoint))
        {
            return;
        }
        // The laid-out characters are in the generator's pixels, one per character of the text (tags take no room).
        TextGenerator generator = cachedTextGenerator;
        // The local point is in canvas units, while the generator's character positions are scaled
        // by pixelsPerUnit.
        Vector2 point = localPoint * pixelsPerUnit;
        foreach (Match match in s_HrefRegex.Matches(text))
        {
            Group words = match.Groups[2];
            // Stops at the generator's character count, so link words beyond the laid-out
            // characters cannot match.
            for (int i = words.Index; i < words.Index + words.Length && i < generator.characters.Count; i++)
            {
                if (CharContains(generator, i, point))
                {
                    onHrefClick.Invoke(match.Groups[1].Value);
                    return;
                }
            }
        }
    }

    private static bool CharContains(TextGenerator generator, int index, Vector2 point)
    {
        UICharInfo info = generator.characters[index];
        int line = 0;
        for (int i = 0; i < generator.lines.Count; i++)
        {
            // Keeps the last line that starts at or before the index, which is the character's own
            // line because lines come in order.
            if (generator.lines[i].startCharIdx <= index)
            {
                line = i;
            }
        }
        float height = generator.lines.Count > 0 ? generator.lines[line].height : 0;
        // cursorPos is the character's top-left corner and y grows upward, so the box extends down
        // by the line height.
        return point.x >= info.cursorPos.x && point.x <= info.cursorPos.x + info.charWidth
            && point.y <= info.cursorPos.y && point.y >= info.cursorPos.y - height;
    }
}
