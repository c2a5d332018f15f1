/*
 * Clipboard payload that carries a list of Paragraph objects, taken by reference at construction
 * and exposed read-only through the Paragraphs property.
 */
using PriviZo.Clipboard;
using PriviZo.FlyingText3D;
using System.Collections.Generic;
using UnityEngine;
namespace EltaTix
{
    internal class ClipboardPasteTextRichData : ClipboardData
    {
        private List<Paragraph> _paragraphs;
        public List<Paragraph> Paragraphs
        {
            get { return _paragraphs; }
        }
        public ClipboardPasteTextRichData(List<Paragraph> paragraphs)
        {
            _paragraphs = paragraphs;
        }
    }
}
