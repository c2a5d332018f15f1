/*
 * Applies, reads back and resets rich-text styling on ranges of characters held in a list of
 * Paragraph objects. SetSelectionRichEffect orders an anchor/focus range, parses a string value
 * according to the tag type and writes it into the richInfo of each character in range, or into
 * each touched Paragraph's paragraphExtend for alignment and line spacing. GetSelectedTextRichTag
 * works the other way: it collects the tags that a caret, a selection or the whole text has in
 * common, and for empty text reports defaults from the text or the input field. ResetRichTag
 * returns single properties to their Text3DSetting defaults.
 */
using UnityEngine;
using System.Collections.Generic;
using SharpFont;

namespace PriviZo.FlyingText3D
{
    public class SelectionRichEffect
    {
        /// <summary>
        /// Writes one style onto every character, or every paragraph, between anchorIndex and
        /// focusIndex. Values arrive as strings and are parsed per tag type: for numeric types a
        /// value that fails to parse leaves the text unchanged, while for on/off flags an
        /// unparseable value counts as on.
        /// </summary>
        public static void SetSelectionRichEffect(List<Paragraph> paragraphInfo, RichTextTagType richTagType, string richTagValue, int anchorIndex, int focusIndex)
        {
            // With no paragraph list there is nothing to change; a warning is logged and the call
            // ends.
            if (paragraphInfo == null)
            {
                Log.LogWarning("paragraphInfo can't null.");
                return;
            }

            // Negative indices are clamped to 0 and the pair is ordered below, so callers may pass
            // the range in either direction; (7, 2) becomes (2, 7), and (-3, 4) becomes (0, 4).
            if (anchorIndex < 0)
            {
                anchorIndex = 0;
            }
            if (focusIndex < 0)
            {
                focusIndex = 0;
            }

            if (anchorIndex > focusIndex)
            {
                int temp = anchorIndex;
                anchorIndex = focusIndex;
                focusIndex = temp;
            }

            switch (richTagType)
            {
                case RichTextTagType.Color: {
                        List<CharInfo> charInfos = ParagraphHelper.GetRangeCharInfos(paragraphInfo, anchorIndex, focusIndex);
                        // The hex string is converted once and the same Color32 value is written
                        // to every character in range.
                        Color32 color = MathfHelper.HexToColor(richTagValue);
                        for (int i = 0; i < charInfos.Count; i++) {
                            // The fill object is created on demand, so characters that had no
                            // textFilling still receive the color.
                            if (charInfos[i].richInfo.textFilling == null) {
                                charInfos[i].richInfo.textFilling = new Filling();
                            }
                            charInfos[i].richInfo.textFilling.color = color;
                        }
                        break;
                    }
                // OutlineColor and EdgeColor are two names for one property, outlineFilling.color.
                case RichTextTagType.OutlineColor: 
                case RichTextTagType.EdgeColor:{
                        Color32 color = MathfHelper.HexToColor(richTagValue);
                        List<CharInfo> charInfos = ParagraphHelper.GetRangeCharInfos(paragraphInfo, anchorIndex, focusIndex);
                        for (int i = 0; i < charInfos.Count; i++) {
                            charInfos[i].richInfo.outlineFilling.color = color;
                        }
                        break;
                    }
                case RichTextTagType.Size: {
                        float fontSize;
                        // A number sets an absolute size. Otherwise "True" or "False" steps each
                        // character's own size up or down through FlyingText.AddOrReduceSize, so a
                        // range with mixed sizes stays mixed. Any other string changes nothing.
                        if (float.TryParse(richTagValue, out fontSize)) {
                            List<CharInfo> charInfos = ParagraphHelper.GetRangeCharInfos(paragraphInfo, anchorIndex, focusIndex);
                            for (int i = 0; i < charInfos.Count; i++) {
                                charInfos[i].richInfo.size = fontSize;
                            }
                        } else {
                            bool isAdd = false;
                            if (bool.TryParse(richTagValue, out isAdd)) {
                                List<CharInfo> charInfos = ParagraphHelper.GetRangeCharInfos(paragraphInfo, anchorIndex, focusIndex);
                                for (int i = 0; i < charInfos.Count; i++) {
                                    charInfos[i].richInfo.size = FlyingText.AddOrReduceSize(charInfos[i].richInfo.size, isAdd);
                                }
                            }
                        }
                        break;
                    }
                case RichTextTagType.Bold: {
                        bool isBold;
                        // bool.TryParse ignores case and surrounding white space; a null, empty or
                        // other string turns bold on instead of being ignored. The same rule holds
                        // below for Italic, Underline, Strike, Shadow, Sup and Sub.
                        if (!bool.TryParse(richTagValue, out isBold)) {
                            isBold = true;
                        }
                        List<CharInfo> charInfos = ParagraphHelper.GetRangeCharInfos(paragraphInfo, anchorIndex, focusIndex);
                        for (int i = 0; i < charInfos.Count; i++) {
                            charInfos[i].richInfo.isBold = isBold;
                        }
                        break;
                    }
                case RichTextTagType.Italic: {
                        bool isItalic;
                        if (!bool.TryParse(richTagValue, out isItalic)) {
                            isItalic = true;
                        }
                        List<CharInfo> charInfos = ParagraphHelper.GetRangeCharInfos(paragraphInfo, anchorIndex, focusIndex);
                        for (int i = 0; i < charInfos.Count; i++) {
                            charInfos[i].richInfo.isItalic = isItalic;
                        }
                        break;
                    }
                case RichTextTagType.Underline: {
                        bool isUnderline;
                        if (!bool.TryParse(richTagValue, out isUnderline)) {
                            isUnderline = true;
                        }
                        List<CharInfo> charInfos = ParagraphHelper.GetRangeCharInfos(paragraphInfo, anchorIndex, focusIndex);
                        for (int i = 0; i < charInfos.Count; i++) {
                            charInfos[i].richInfo.isUnderline = isUnderline;
                        }
                        break;
                    }
                case RichTextTagType.Strike: {
                        bool isStrike;
                        if (!bool.TryParse(richTagValue, out isStrike)) {
                            isStrike = true;
                        }
                        List<CharInfo> charInfos = ParagraphHelper.GetRangeCharInfos(paragraphInfo, anchorIndex, focusIndex);
                        for (int i = 0; i < charInfos.Count; i++) {
                            charInfos[i].richInfo.isStrike = isStrike;
                        }
                        break;
                    }
                case RichTextTagType.Align: {
                        // Alignment belongs to paragraphs, so every paragraph the range touches is
                        // changed, including its characters outside the selection. Enum.Parse
                        // accepts a member name or its number and throws on anything else; this
                        // case has no try/catch, so that exception reaches the caller.
                        List<Paragraph> paragraphInfos = ParagraphHelper.GetRangeParagraphInfos(paragraphInfo, anchorIndex, focusIndex);
                        Justify justify = (Justify)System.Enum.Parse(typeof(Justify), richTagValue);
                        for (int i = 0; i < paragraphInfos.Count; i++) {
                            paragraphInfos[i].paragraphExtend.justify = justify;
                        }
                        break;
                    }
                case RichTextTagType.Kerning: {
                        float spacing;
                        // Kerning is stored as the characterSpacing of each character; a value
                        // that is not a number leaves spacing as it was.
                        if (float.TryParse(richTagValue, out spacing)) {
                            List<CharInfo> charInfos = ParagraphHelper.GetRangeCharInfos(paragraphInfo, anchorIndex, focusIndex);
                            for (int i = 0; i < charInfos.Count; i++) {
                                charInfos[i].richInfo.characterSpacing = spacing;
                            }
                        }
                        break;
                    }
                case RichTextTagType.Shadow: {
                    bool isShow;
                    if (!bool.TryParse(richTagValue, out isShow))
                    {
                        isShow = true;
                    }
                    List<CharInfo> charInfos = ParagraphHelper.GetRangeCharInfos(paragraphInfo, anchorIndex, focusIndex);
                    for (int i = 0; i < charInfos.Count; i++)
                    {
                        charInfos[i].richInfo.isShadow = isShow;
                    }
                    break;
                }
                case RichTextTagType.FontType: {
                        // The family name is stored exactly as given, with no lookup or check in
                        // this method.
                        List<CharInfo> charInfos = ParagraphHelper.GetRangeCharInfos(paragraphInfo, anchorIndex, focusIndex);
                        for (int i = 0; i < charInfos.Count; i++) {
                            charInfos[i].richInfo.fontFamilyName = richTagValue;
                        }
                        break;
                    }
                // Href is accepted as a tag type but changes nothing.
                case RichTextTagType.Href: {
                        break;
                    }
                case RichTextTagType.LineSpacing: {
                        float spacing;
                        if (float.TryParse(richTagValue, out spacing)) {
                            // Like Align, line spacing is set on every paragraph the range touches
                            // rather than on single characters.
                            List<Paragraph> paragraphInfos = ParagraphHelper.GetRangeParagraphInfos(paragraphInfo, anchorIndex, focusIndex);
                            for (int i = 0; i < paragraphInfos.Count; i++) {
                                paragraphInfos[i].paragraphExtend.lineSpacing = spacing;
                            }
                        }
                        break;
                    }
                case RichTextTagType.Depth: {
                    float depth;
                    // Depth is written as given; WordArtType below also reads and changes this
                    // same depth field.
                    if (float.TryParse(richTagValue, out depth))
                    {
                        List<CharInfo> charInfos = ParagraphHelper.GetRangeCharInfos(paragraphInfo, anchorIndex, focusIndex);
                        for (int i = 0; i < charInfos.Count; i++)
                        {
                            charInfos[i].richInfo.depth = depth;
                        }
                    }
                    break;
                }
                case RichTextTagType.Sup: {
                    bool isSup;
                    if (!bool.TryParse(richTagValue, out isSup))
                    {
                        isSup = true;
                    }
                    List<CharInfo> charInfos = ParagraphHelper.GetRangeCharInfos(paragraphInfo, anchorIndex, focusIndex);
                    for (int i = 0; i < charInfos.Count; i++)
                    {
                        charInfos[i].richInfo.isSup = isSup;
                    }
                    break;
                }
                case RichTextTagType.Sub: {
                    bool isSub;
                    if (!bool.TryParse(richTagValue, out isSub))
                    {
                        isSub = true;
                    }
                    List<CharInfo> charInfos = ParagraphHelper.GetRangeCharInfos(paragraphInfo, anchorIndex, focusIndex);
                    for (int i = 0; i < charInfos.Count; i++)
                    {
                        charInfos[i].richInfo.isSub = isSub;
                    }
                    break;
                }
                case RichTextTagType.SupSub: {
                    float supSubOffset;
                    // SupSub sets only the offset percent; the isSup and isSub flags keep their
                    // values.
                    if (float.TryParse(richTagValue, out supSubOffset))
                    {
                        List<CharInfo> charInfos = ParagraphHelper.GetRangeCharInfos(paragraphInfo, anchorIndex, focusIndex);
                        for (int i = 0; i < charInfos.Count; i++)
                        {
                            charInfos[i].richInfo.supSubOffsetPercent = supSubOffset;
                        }
                    }
                    break;
                }
                case RichTextTagType.OutlineWidth: {
                    float expand;
                    // Replaces the outline width outright, whether larger or smaller than before.
                    if (float.TryParse(richTagValue, out expand))
                    {
                        List<CharInfo> charInfos = ParagraphHelper.GetRangeCharInfos(paragraphInfo, anchorIndex, focusIndex);
                        for (int i = 0; i < charInfos.Count; i++)
                        {
                            charInfos[i].richInfo.outlineFilling.expand = expand;
                        }
                    }
                    break;
                }
                case RichTextTagType.MinOutlineWidth: {
                    float expand;
                    if (float.TryParse(richTagValue, out expand))
                    {
                        List<CharInfo> charInfos = ParagraphHelper.GetRangeCharInfos(paragraphInfo, anchorIndex, focusIndex);
                        for (int i = 0; i < charInfos.Count; i++)
                        {
                            // MinOutlineWidth only raises the width, never lowers it: with value
                            // 2, a character at 1 becomes 2 while one at 3 stays 3.
                            if (charInfos[i].richInfo.outlineFilling.expand < expand) {
                                charInfos[i].richInfo.outlineFilling.expand = expand;
                            }
                        }
                    }
                    break;
                }
                case RichTextTagType.WordArtType: {
                    int intWordArtType = 0;
                    // The string must be the enum's integer value; a name such as a member
                    // identifier fails to parse and changes nothing.
                    if (int.TryParse(richTagValue, out intWordArtType))
                    {
                        WordArtType wordArtType = (WordArtType)intWordArtType;
                        List<CharInfo> charInfos = ParagraphHelper.GetRangeCharInfos(paragraphInfo, anchorIndex, focusIndex);
                        for (int i = 0; i < charInfos.Count; i++)
                        {
                            charInfos[i].richInfo.wordArtType = wordArtType;
                            // None restores the plain default depth. Every other type except
                            // Filling moves a character to Text3DSetting.WordArtDepth, but only
                            // while its depth still approximately equals the plain default, so a
                            // depth set on purpose is kept. Filling leaves depth untouched.
                            if (wordArtType == WordArtType.None)
                            {
                                charInfos[i].richInfo.depth = Text3DSetting.Depth;
                            }
                            else if (wordArtType != WordArtType.Filling)
                            {
                                if (Mathf.Approximately(charInfos[i].richInfo.depth, Text3DSetting.Depth)) {
                                    charInfos[i].richInfo.depth = Text3DSetting.WordArtDepth;
                                }
                            }
                        }
                    }
                    break;
                }
                case RichTextTagType.WordArtGlyphType: {
                    int intWordArtGlyphType= 0;
                    if (int.TryParse(richTagValue, out intWordArtGlyphType))
                    {
                        // As with WordArtType, the value is the enum's integer, cast without a
                        // name lookup.
                        WordArtGlyphType wordArtGlyphType = (WordArtGlyphType)intWordArtGlyphType;
                        List<CharInfo> charInfos = ParagraphHelper.GetRangeCharInfos(paragraphInfo, anchorIndex, focusIndex);
                        for (int i = 0; i < charInfos.Count; i++)
                        {
                            charInfos[i].richInfo.wordArtGlyphType = wordArtGlyphType;
                        }
                    }
                    break;
                }
                case RichTextTagType.GradientColor: {
                    try
                    {
                        if (richTagValue != null)
                        {
                            // JsonUtility fills one GradientColor from the JSON string, and each
                            // character then gets its own Clone so later edits to one character's
                            // gradient don't reach the others. Errors are logged and not rethrown;
                            // characters already updated before an error keep their new value.
                            GradientColor gradientColor = JsonUtility.FromJson<GradientColor>(richTagValue);
                            List<CharInfo> charInfos = ParagraphHelper.GetRangeCharInfos(paragraphInfo, anchorIndex, focusIndex);
                            for (int i = 0; i < charInfos.Count; i++)
                            {
                                charInfos[i].richInfo.textFilling.gradientColor = gradientColor.Clone() as GradientColor;
                            }
                        }
                    }
                    catch (System.Exception ex) {
                        Log.LogError(ex);
                    }
                    break;
                }
                case RichTextTagType.EdgeGradientColor: {
                    try
                    {
                        if (richTagValue != null)
                        {
                            // Same pattern as GradientColor, written into the outline fill instead
                            // of the text fill.
                            GradientColor gradientColor = JsonUtility.FromJson<GradientColor>(richTagValue);
                            List<CharInfo> charInfos = ParagraphHelper.GetRangeCharInfos(paragraphInfo, anchorIndex, focusIndex);
                            for (int i = 0; i < charInfos.Count; i++)
                            {
                                charInfos[i].richInfo.outlineFilling.gradientColor = gradientColor.Clone() as GradientColor;
                            }
                        }
                    }
                    catch (System.Exception ex) {
                        Log.LogError(ex);
                    }
                    break;
                }
                case RichTextTagType.Texture: {
                    try
                    {
                        if (richTagValue != null)
                        {
                            // Textures follow the gradient pattern: one FillingTexture parsed from
                            // JSON, cloned per character, errors logged.
                            FillingTexture texture = JsonUtility.FromJson<FillingTexture>(richTagValue);
                            List<CharInfo> charInfos = ParagraphHelper.GetRangeCharInfos(paragraphInfo, anchorIndex, focusIndex);
                            for (int i = 0; i < charInfos.Count; i++)
                            {
                                charInfos[i].richInfo.textFilling.texture = texture.Clone() as FillingTexture;
                            }
                        }
                    }
                    catch (System.Exception ex) {
                        Log.LogError(ex);
                    }
                    break;
                }
                case RichTextTagType.EdgeTexture: {
                    try
                    {
                        if (richTagValue != null)
                        {
                            FillingTexture texture = JsonUtility.FromJson<FillingTexture>(richTagValue);
                            List<CharInfo> charInfos = ParagraphHelper.GetRangeCharInfos(paragraphInfo, anchorIndex, focusIndex);
                            for (int i = 0; i < charInfos.Count; i++)
                            {
                                charInfos[i].richInfo.outlineFilling.texture = texture.Clone() as FillingTexture;
                            }
                        }
                    }
                    catch (System.Exception ex) {
                        Log.LogError(ex);
                    }
                    break;
                }
                case RichTextTagType.FillType: {
                    int intFillingType = 0;
                    // The value is the integer of a FillingType; anything else parses as nothing
                    // and the text is left as it was.
                    if (int.TryParse(richTagValue, out intFillingType))
                    {
                        FillingType fillingType = (FillingType)intFillingType;
                        if (richTagValue != null)
                        {
                            List<CharInfo> charInfos = ParagraphHelper.GetRangeCharInfos(paragraphInfo, anchorIndex, focusIndex);
                            for (int i = 0; i < charInfos.Count; i++)
                            {
                                charInfos[i].richInfo.textFilling.fillingType = fillingType;
                                // Switching the text fill to None also zeroes its expand, so no
                                // leftover widening remains on an unfilled glyph.
                                if (fillingType == FillingType.None)
                                {
                                    charInfos[i].richInfo.textFilling.expand= 0f;
                                }
                            }
                        }
                    }
                    break;
                }
                case RichTextTagType.EdgeFillType: {
                    int intFillingType = 0;
                    if (int.TryParse(richTagValue, out intFillingType))
                    {
                        FillingType fillingType = (FillingType)intFillingType;
                        if (richTagValue != null)
                        {
                            List<CharInfo> charInfos = ParagraphHelper.GetRangeCharInfos(paragraphInfo, anchorIndex, focusIndex);
                            for (int i = 0; i < charInfos.Count; i++)
                            {
                                charInfos[i].richInfo.outlineFilling.fillingType = fillingType;
                                // Same rule for the outline: FillingType.None zeroes
                                // outlineFilling.expand.
                                if (fillingType == FillingType.None)
                                {
                                    charInfos[i].richInfo.outlineFilling.expand = 0f;
                                }
                            }
                        }
                    }
                    break;
                }
            }
        }
        [System.Obsolete("Please use GetSelectedTextRichTag(TextInfo textInfo, FlyingText3DInput textInput) replace.")]
        public static List<RichTagInfo> GetSelectedTextRichTag(List<Paragraph> paragraphInfo, FlyingText3DInput textInput)
        {

            // The paragraph list is wrapped in a fresh default TextInfo, so any defaults reported
            // for empty text come from TextInfo.DefaultTextInfo rather than from the caller.
            var text= TextInfo.DefaultTextInfo();
            text.paragraphInfo = paragraphInfo;
            return GetSelectedTextRichTag(text,textInput);
        }
        /// <summary>
        /// Returns the tags that apply to the current caret, selection or whole text. Values are
        /// strings, and the final pass strips every tag whose value is "False", so on/off flags
        /// appear only when on.
        /// </summary>
        public static List<RichTagInfo> GetSelectedTextRichTag(TextInfo textInfo, FlyingText3DInput textInput) {

            List<RichTagInfo> listRichTagInfo = new List<RichTagInfo>();
            //no data
            if (textInfo.paragraphInfo.Count == 0 || textInfo.paragraphInfo[0].charCount==0) {
                // Text counts as empty when there are no paragraphs or the first paragraph has no
                // characters; defaults come from textInfo.richInfo when there is no input field,
                // and otherwise from the input field's own settings.
                if (textInput == null)
                {
                    RichTagInfo richTagInfo = new RichTagInfo();
                    richTagInfo.tagType = RichTextTagType.FontType;
                    richTagInfo.tagValue = textInfo.richInfo.fontFamilyName;
                    listRichTagInfo.Add(richTagInfo);
                    richTagInfo.tagType = RichTextTagType.Size;
                    richTagInfo.tagValue = textInfo.richInfo.size.ToString();
                    listRichTagInfo.Add(richTagInfo);
                    AddRichTagToList(listRichTagInfo, textInfo.richInfo);
                }
                else {
                    // While the field has focus, alignment is reported too, and pending tags in
                    // listInputRichTag are folded into textInput.textInfo.richInfo: a parsed size,
                    // a font name, or on for each flag tag. That richInfo is written to directly,
                    // and AddRichTagToList after this branch reads it, so pending flags show up in
                    // the result.
                    if (textInput.IsFocus)
                    {
                        RichTagInfo richTagInfo = new RichTagInfo();
                        richTagInfo.tagType = RichTextTagType.FontType;
                        richTagInfo.tagValue = textInput.fontFamilyName;
                        listRichTagInfo.Add(richTagInfo);
                        richTagInfo.tagType = RichTextTagType.Size;
                        richTagInfo.tagValue = textInput.fontSize.ToString();
                        listRichTagInfo.Add(richTagInfo);

                        richTagInfo.tagType = RichTextTagType.Align;
                        // Alignment is reported as the enum's integer value, not its name.
                        int intAlign = (int)textInput.textInfo.justify;
                        richTagInfo.tagValue = intAlign.ToString();
                        listRichTagInfo.Add(richTagInfo);

                        var input = textInput.textInfo.richInfo;
                        for (int i = 0; i < textInput.listInputRichTag.Count; i++)
                        {
                            switch (textInput.listInputRichTag[i].richTagType)
                            {
                                case RichTextTagType.Size:
                                    float size;
                                    // A pending Size that does not parse as a number leaves the
                                    // stored size alone.
                                    if (float.TryParse(textInput.listInputRichTag[i].richTagValue, out size))
                                    {
                                        input.size = size;
                                    }
                                    break;
                                case RichTextTagType.Bold:
                                    input.isBold = true;
                                    break;
                                case RichTextTagType.Italic:
                                    input.isItalic = true;
                                    break;
                                case RichTextTagType.Underline:
                                    input.isUnderline = true;
                                    break;
                                case RichTextTagType.Strike:
                                    input.isStrike = true;
                                    break;
                                case RichTextTagType.Shadow:
                                    input.isShadow = true;
                                    break;
                                case RichTextTagType.FontType:
                                    input.fontFamilyName = textInput.listInputRichTag[i].richTagValue;
                                    break;
                            }
                        }
                    }
                    else {
                        RichTagInfo richTagInfo = new RichTagInfo();
                        richTagInfo.tagType = RichTextTagType.FontType;
                        richTagInfo.tagValue = textInput.fontFamilyName;
                        listRichTagInfo.Add(richTagInfo);
                        richTagInfo.tagType = RichTextTagType.Size;
                        richTagInfo.tagValue = textInput.fontSize.ToString();
                        listRichTagInfo.Add(richTagInfo);
                    }
                    // Both the focused and unfocused paths end by adding the on flags from the
                    // input field's richInfo.
                    AddRichTagToList(listRichTagInfo, textInput.textInfo.richInfo);
                }
                return listRichTagInfo;
            }
            //get selection range the same rich tag
            if (textInput == null || textInput.isSellectAll)
            {
                // With no input field, or with everything selected, the result is the set of tags
                // every character in every paragraph shares. The first character seeds the list;
                // each later character removes a tag whose type it also has but with a different
                // value. A tag type that a later character does not report is kept. Example: sizes
                // 12, 12, 14 leave no Size tag.
                bool isFirst = true;
                for (int i = 0; i < textInfo.paragraphInfo.Count; i++)
                {
                    Paragraph paragraph = textInfo.paragraphInfo[i];
                    for (int j = 0; j < paragraph.charCount; j++)
                    {
                        if (isFirst == true)
                        {
                            isFirst = false;
                            listRichTagInfo = paragraph.charInfos[j].richInfo.ConvertToRichInfo();
                        }
                        else
                        {
                            List<RichTagInfo> listTemp = paragraph.charInfos[j].richInfo.ConvertToRichInfo();
                            for (int m = 0; m < listTemp.Count; m++)
                            {
                                for (int n = 0; n < listRichTagInfo.Count; n++)
                                {
                                    if (listRichTagInfo[n].tagType == listTemp[m].tagType)
                                    {
                                        if (listRichTagInfo[n].tagValue != listTemp[m].tagValue)
                                        {
                                            // After a removal the inner search stops at once, so
                                            // the shifted list is not read further for this tag.
                                            listRichTagInfo.RemoveAt(n);
                                        }
                                        break;
                                    }
                                }
                                // Stops comparing as soon as nothing is left in common; the
                                // paragraph loop checks again below to end the whole scan.
                                if (listRichTagInfo.Count == 0)
                                {
                                    break;
                                }
                            }
                        }
                    }
                    if (listRichTagInfo.Count == 0)
                    {
                        break;
                    }
                }
            }
            else if (textInput != null) {

                // Caret with no selection: start from the tags of the character at the caret, then
                // let pending typed tags replace tags of the same type, then drop the tag types
                // marked for removal.
                if (textInput.selectionAnchorPosition == textInput.selectionFocusPosition)
                {
                    CharInfo charInfo = ParagraphHelper.GetCaretCharInfo(textInfo.paragraphInfo, textInput.selectionAnchorPosition);
                    if (charInfo == null)
                    {
                        // If the caret character cannot be found, only the error is logged and the
                        // list stays empty.
                        Log.LogError("Can't get caret char info.");
                    }
                    else
                    {
                        listRichTagInfo = charInfo.richInfo.ConvertToRichInfo();
                        //input tag
                        for (int n = 0; n < textInput.listInputRichTag.Count; n++)
                        {
                            // Only the first tag of a matching type is removed before the pending
                            // one is appended, so the pending value wins over the character's own.
                            for (int m = 0; m < listRichTagInfo.Count; m++)
                            {
                                if (listRichTagInfo[m].tagType == textInput.listInputRichTag[n].richTagType)
                                {
                                    listRichTagInfo.RemoveAt(m);
                                    break;
                                }
                            }
                            RichTagInfo richTagInfo = new RichTagInfo();
                            richTagInfo.tagType = textInput.listInputRichTag[n].richTagType;
                            richTagInfo.tagValue = textInput.listInputRichTag[n].richTagValue;
                            listRichTagInfo.Add(richTagInfo);
                        }
                        //remove tag
                        for (int n = 0; n < textInput.listRemoveInputRichTag.Count; n++)
                        {
                            // Each removal type takes out at most one tag, the first of that type.
                            for (int m = 0; m < listRichTagInfo.Count; m++)
                            {
                                if (listRichTagInfo[m].tagType == textInput.listRemoveInputRichTag[n])
                                {
                                    listRichTagInfo.RemoveAt(m);
                                    break;
                                }
                            }
                        }
                    }
                }
                else {
                    //get selection text info
                    List<CharInfo> listCharInfo = ParagraphHelper.GetRangeCharInfos(textInfo.paragraphInfo, textInput.selectionAnchorPosition, textInput.selectionFocusPosition);
                    // Range selection: the same intersection as the select-all case, limited to
                    // the characters GetRangeCharInfos returns for the two positions.
                    bool isFirst = true;
                    for (int i = 0; i < listCharInfo.Count; i++) {
                        if (isFirst == true)
                        {
                            isFirst = false;
                            listRichTagInfo = listCharInfo[i].richInfo.ConvertToRichInfo();
                        }
                        else{
                            List<RichTagInfo> listTemp = listCharInfo[i].richInfo.ConvertToRichInfo();
                            for (int m = 0; m < listTemp.Count; m++)
                            {
                                for (int n = 0; n < listRichTagInfo.Count; n++)
                                {
                                    if (listRichTagInfo[n].tagType == listTemp[m].tagType)
                                    {
                                        // Besides a value mismatch, a tag is also dropped when the
                                        // later character reports "False", even if both values
                                        // match.
                                        if (listRichTagInfo[n].tagValue != listTemp[m].tagValue||listTemp[m].tagValue=="False")
                                        {
                                            listRichTagInfo.RemoveAt(n);
                                        }
                                        break;
                                    }
                                }
                                if (listRichTagInfo.Count == 0)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            // Drops every tag whose value is "False", the text bool.ToString gives for false. i
            // advances only when nothing was removed, so the element shifted into place is still
            // checked.
            for (int i = 0; i < listRichTagInfo.Count;) {
                if (listRichTagInfo[i].tagValue == "False")
                {
                    listRichTagInfo.RemoveAt(i);
                }
                else if(listRichTagInfo[i].tagType == RichTextTagType.HasOutline && listRichTagInfo[i].tagValue == "False")
                {
                    listRichTagInfo.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }
            return listRichTagInfo;
        }
        /// <summary>
        /// Appends one entry with value "True" for each flag that is on, in the order Bold, Italic,
        /// Shadow, Strike, Underline; flags that are off add nothing.
        /// </summary>
        static void AddRichTagToList(List<RichTagInfo> listRichTagInfo,RichInfo richInfo)
        {
            RichTagInfo richTagInfo = new RichTagInfo();
            if (richInfo.isBold)
            {
                richTagInfo.tagType = RichTextTagType.Bold;
                richTagInfo.tagValue = "True";
                listRichTagInfo.Add(richTagInfo);
            }
            if (richInfo.isItalic)
            {
                richTagInfo.tagType = RichTextTagType.Italic;
                richTagInfo.tagValue = "True";
                listRichTagInfo.Add(richTagInfo);
            }
            if (richInfo.isShadow)
            {
                richTagInfo.tagType = RichTextTagType.Shadow;
                richTagInfo.tagValue = "True";
                listRichTagInfo.Add(richTagInfo);
            }
            if (richInfo.isStrike)
            {
                richTagInfo.tagType = RichTextTagType.Strike;
                richTagInfo.tagValue = "True";
                listRichTagInfo.Add(richTagInfo);
            }
            if (richInfo.isUnderline)
            {
                richTagInfo.tagType = RichTextTagType.Underline;
                richTagInfo.tagValue = "True";
                listRichTagInfo.Add(richTagInfo);
            }
        }
        /// <summary>
        /// A null list is ignored; otherwise each character's richInfo is reset for the one tag
        /// type.
        /// </summary>
        public static void ResetRichTag(List<CharInfo> charInfos, RichTextTagType tagType)
        {
            if (charInfos == null)
            {
                return;
            }
            for (int i = 0; i < charInfos.Count; i++)
            {
                CharInfo charInfo = charInfos[i];
                ResetRichTag(charInfo.richInfo, tagType);
            }
        }
        /// <summary>
        /// Puts one property back to its Text3DSetting default. Tag types without a case here, such
        /// as Align, LineSpacing, the fill, gradient and texture types, MinOutlineWidth and Href,
        /// leave richInfo unchanged.
        /// </summary>
        public static void ResetRichTag(RichInfo richInfo, RichTextTagType tagType) {
            if (richInfo == null)
            {
                return;
            }
            switch (tagType)
            {
                // Both the plain color field and the fill color are reset, creating the fill
                // object first if it is missing.
                case RichTextTagType.Color: {
                        richInfo.color = Text3DSetting.FontColor;
                        if (richInfo.textFilling == null) {
                            richInfo.textFilling = new Filling();
                        }
                        richInfo.textFilling.color = Text3DSetting.FontColor;
                        break;
                    }
                // Size returns to the fixed default, not to a size derived from neighbouring
                // characters.
                case RichTextTagType.Size: {
                        richInfo.size = Text3DSetting.FontSize;
                        break;
                    }
                case RichTextTagType.Bold: {
                        richInfo.isBold = false;
                        break;
                    }
                case RichTextTagType.Italic: {
                        richInfo.isItalic = false;
                        break;
                    }
                case RichTextTagType.Underline: {
                        richInfo.isUnderline = false;
                        break;
                    }
                case RichTextTagType.Strike: {
                        richInfo.isStrike = false;
                        break;
                    }
                case RichTextTagType.Kerning: {
                        richInfo.characterSpacing = Text3DSetting.CharacterSpacing;
                        break;
                    }
                case RichTextTagType.Shadow: {
                        richInfo.isShadow = false;
                        break;
                    }
                case RichTextTagType.FontType: {
                        richInfo.fontFamilyName = Text3DSetting.FontName;
                        break;
                    }
                case RichTextTagType.Depth: {
                    richInfo.depth = Text3DSetting.Depth;
                    break;
                }
                // Sup, Sub and SupSub share one reset: the offset goes to 0, and the isSup and
                // isSub flags are not changed here.
                case RichTextTagType.Sup: {
                    richInfo.supSubOffsetPercent = 0;
                    break;
                }
                case RichTextTagType.Sub: {
                    richInfo.supSubOffsetPercent = 0;
                    break;
                }
                case RichTextTagType.SupSub: {
                    richInfo.supSubOffsetPercent = 0;
                    break;
                }
                case RichTextTagType.OutlineColor:
                case RichTextTagType.EdgeColor: {
                    // OutlineColor and EdgeColor reset the same outline fill color, mirroring how
                    // SetSelectionRichEffect treats them as one property.
                    richInfo.outlineFilling.color = Text3DSetting.OutlineColor;
                    break;
                }
                case RichTextTagType.OutlineWidth: {
                        richInfo.outlineFilling.expand = Text3DSetting.OutlineWidth;
                        break;
                }
                // Clearing word art also restores the plain default depth, matching what
                // SetSelectionRichEffect does when it applies WordArtType.None.
                case RichTextTagType.WordArtType: {
                    richInfo.wordArtType = WordArtType.None;
                    richInfo.depth= Text3DSetting.Depth;
                    break;
                }
                case RichTextTagType.WordArtGlyphType: {
                    richInfo.wordArtGlyphType = WordArtGlyphType.None;
                    break;
                    }
            }
        }
    }
}
