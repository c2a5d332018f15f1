/*
 * Converts a plain note string into a paragraph-based rich-text item and turns that item back into
 * tagged markup. CreateNoteText parses the note at size 12, splits the characters into paragraphs
 * and stores the resulting ItemText in _itemText. GetNote and JudgeCur only read that stored item,
 * so CreateNoteText must run first or both return an empty string. GetNote wraps each character in
 * its own size, depth and italic tags. JudgeCur produces one tagged empty character and places it
 * before or after the plain text when the caret sits at either end.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PriviZo.DataProvider.BaseData;
using SylaTec;
using UnityEngine;
using PriviZo.FlyingText3D;
using ItemText = PriviZo.FlyingText3D.ItemText;
namespace EltaTix
{
	public class NoteHelper
	{
		/// <summary>
		/// Stays null until CreateNoteText runs; the public itemText getter hands out this same
		/// instance.
		/// </summary>
		private ItemText.ItemText _itemText = null;
		public ItemText.ItemText itemText
		{
			get
			{
				return _itemText;
			}
		}



		public void CreateNoteText( string note )
		{
			ItemText.ItemDataText itemDataText = new ItemText.ItemDataText();
			itemDataText.richInfo.size = 12;

			RichInfo richinfo = new RichInfo();
			richinfo.SetDefautValue();
			// Copying the size into the parse settings makes every parsed character start at size
			// 12 instead of the default size.
			richinfo.size = itemDataText.richInfo.size;
			
			List<CharInfo> charinfo = AnalysisUtility.ParseText( note , richinfo );
			List<List<CharInfo>> list = ParagraphHelper.SplitParagraph( charinfo );
			
			// Each split group becomes one Paragraph whose index matches its position, so
			// paragraph i holds list[i] inserted at offset 0 and shares the item's justify, line
			// spacing and numbering.
			itemDataText.ParagraphInfo = new List<Paragraph>();
			for( int i = 0 ; i < list.Count ; i++ )
			{
				Paragraph paragraph = new Paragraph();
				paragraph.index = i;
				paragraph.paragraphExtend.justify = itemDataText.ParagraphExtend.justify;
				paragraph.paragraphExtend.lineSpacing = itemDataText.ParagraphExtend.lineSpacing;
				paragraph.textNumberInfo.NumberType = itemDataText.ParagraphExtend.numberType;
				paragraph.InsertCharInfo(list[i],0);
				itemDataText.ParagraphInfo.Add(paragraph);
			}
			
			_itemText = new ItemText.ItemText(itemDataText);
			_itemText.Text = note;
		}



		/// <summary>
		/// Returns the empty string with addTag false when no text exists or item is null; item is
		/// checked but not otherwise read.
		/// </summary>
		public string GetNote(out bool addTag, BaseInstance item)
		{
			addTag = false;
			if( _itemText != null && item != null)
			{
				string allText = ParagraphHelper.GetText(_itemText.ParagraphInfo);
				// The range from 0 to the full text length takes every character across all
				// paragraphs.
				List<CharInfo> charList = ParagraphHelper.GetRangeCharInfos(_itemText.ParagraphInfo, 0 , allText.Length );
				
				StringBuilder strBuilder = new StringBuilder();
				// Tags are inserted at index 0, so the list holds them newest first and the tail
				// loop closes them in reverse order: a bold italic character gives Size, Depth,
				// Italic heads, then Italic, Depth, Size tails.
				List<RichTextTagType> listTagType = new List<RichTextTagType>(12);
				for( int i = 0 ; i < charList.Count ; i++ )
				{
					listTagType.Clear();
					CharInfo charinfo = charList[i];
					
					strBuilder.Append( CmdRichText.GetHeadTag( RichTextTagType.Size , charinfo.richInfo.size.ToString() ) );
					listTagType.Insert( 0 , RichTextTagType.Size );
					if( charinfo.richInfo.isBold )
					{
						strBuilder.Append( CmdRichText.GetHeadTag( RichTextTagType.Depth , charinfo.richInfo.depth.ToString() ) );
						listTagType.Insert(0 , RichTextTagType.Depth );
					}
					
					if( charinfo.richInfo.isItalic )
					{
						strBuilder.Append( CmdRichText.GetHeadTag( RichTextTagType.Italic , charinfo.richInfo.depth.ToString() ) );
						listTagType.Insert(0 , RichTextTagType.Italic );
					}

					char ch = charinfo.charStr;
					// A null character is not written, but its open and close tags still are.
					if( ch.ToString() != "\0" )
						strBuilder.Append(ch);
					
					for( int n = 0 ; n < listTagType.Count ; n++ )
					{
						strBuilder.Append( CmdRichText.GetTailTag( listTagType[n] ) );
					}
				}
				
				string str = strBuilder.ToString();
				addTag = true;
				return str;
			}
			return string.Empty;
		}
        
		private string JudgeCur(BaseInstance item)
		{
			int curPos = 0;
			if( _itemText != null && item != null)
			{
				string allText = ParagraphHelper.GetText(_itemText.ParagraphInfo);
				List<CharInfo> charList = ParagraphHelper.GetRangeCharInfos(_itemText.ParagraphInfo, 0 , allText.Length );

				if( item is NoteModel )
				{
					// The caret comes from LastCurPos of either model type; any other item leaves
					// it at 0.
					curPos =  (item as NoteModel).LastCurPos;
				}
				if( item is NoteNarrowModel )
				{
					curPos =  (item as NoteNarrowModel).LastCurPos;
				}
				// Only a caret at the start or the end produces output; any other position returns
				// the empty string.
				if(curPos == 0 || curPos == allText.Length ) 
				{
					List<CharInfo> tempList = new List<CharInfo>(); 
					CharInfo charInfo = ParagraphHelper.GetCaretCharInfo(new List<Paragraph>() , curPos);
					if(charInfo == null)
					{
						// The fallback character copies bold and italic from the item but keeps
						// its own default size and character.
						charInfo = new CharInfo();
						charInfo.richInfo.isBold = itemText.RichInfo.isBold;
						charInfo.richInfo.isItalic = itemText.RichInfo.isItalic;
						tempList.Add(charInfo);
						StringBuilder strBuilder = new StringBuilder();
						List<RichTextTagType> listTagType = new List<RichTextTagType>(12);
						for( int i = 0 ; i < tempList.Count ; i++ )
						{
							listTagType.Clear();
							CharInfo charinfo2 = tempList[i];
							
							strBuilder.Append( CmdRichText.GetHeadTag( RichTextTagType.Size , charinfo2.richInfo.size.ToString() ) );
							listTagType.Insert( 0 , RichTextTagType.Size );
							if( charinfo2.richInfo.isBold )
							{
								strBuilder.Append( CmdRichText.GetHeadTag( RichTextTagType.Depth , charinfo2.richInfo.depth.ToString() ) );
								listTagType.Insert(0 , RichTextTagType.Depth );
							}
							
							if( charinfo2.richInfo.isItalic )
							{
								strBuilder.Append( CmdRichText.GetHeadTag( RichTextTagType.Italic , charinfo2.richInfo.depth.ToString() ) );
								listTagType.Insert(0 , RichTextTagType.Italic );
							}
							
							char ch = charinfo2.charStr;
							if( ch.ToString() != "\0" )
								strBuilder.Append(ch);

							for( int n = 0 ; n < listTagType.Count ; n++ )
							{
								strBuilder.Append( CmdRichText.GetTailTag( listTagType[n] ) );
							}

							string addStr = string.Empty;
							// With text "ab" and caret 2, the tagged string is appended after
							// "ab"; with caret 0 it goes before it.
							if( curPos == 0 )
							{ 
								addStr = strBuilder.ToString() + allText;
							}
							else
							{ 
								addStr = allText + strBuilder.ToString();
							}
							// The loop returns on its first pass, since tempList holds exactly one
							// character.
							return addStr;
						}
					}
				}
			}
			return string.Empty;
		}
	}
	
}
