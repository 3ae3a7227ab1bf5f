/*
 * Holds serialized text with embedded fields: lines contain meta strings framed by META_START and
 * META_END, and the objects, curves, colors, toggles and percentages arrays hold the field values.
 * Static helpers create, recognise and split those meta strings, while DisplayElement, DisplayLine
 * and SerializerState carry the per-element layout and serialization state.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Text;
using Beldero.Extensions;
using Beldero.Utils;

[Serializable]
public partial class TextWithFields
{
	[Serializable]
	public class CurveContainer
	{
		[SerializeField]
		public AnimationCurve curve;
		
		public CurveContainer(AnimationCurve curve=null)
		{
			// A null curve is replaced by an empty AnimationCurve, so curve is never null after
			// construction.
			this.curve = (curve!=null) ? curve : new AnimationCurve();
		}
	}
	
	// tags
	public const string TAG_FOLD  = "#fold=";
	public const string TAG_OBJECT = "&object=";
	public const string TAG_CURVE = "&curve=";
	public const string TAG_COLOR = "&color=";
	public const string TAG_TOGGLE = "&toggle=";
	public const string TAG_PERCENTAGE = "&percentage=";
	
	// metas
	public const char META_START = (char)0x03;
	public const char META_END   = (char)0x02;
	
	[SerializeField]
	float displayedLinesCount;
	
	[SerializeField]
	public string[] lines;
	[SerializeField]
	int		 caret_L;
	[SerializeField]
	int		 caret_E;
	
	[SerializeField]
	public UnityEngine.Object[]	  objects;
	[SerializeField]
	public CurveContainer[] curves;
	[SerializeField]
	public Color[]       colors;
	[SerializeField]
	public bool[]        toggles;
	[SerializeField]
	public float[]       percentages;
	
	/// <summary>
	/// Reads the first and last characters, so the text must not be empty.
	/// </summary>
	public static bool IsMeta(string text)
	{
		return text[0]==TextWithFields.META_START &&
			   text[text.Length-1]==TextWithFields.META_END;
	}
	
	public static string MakeMeta(string text)
	{
		return TextWithFields.META_START + text + TextWithFields.META_END;
	}
	
	public static bool IsTag(string text, string tag)
	{
		if (text[0]              !=TextWithFields.META_START ||
			text[text.Length-1]!=TextWithFields.META_END)
		{
			return false;
		}
		// Compares the tag with the text starting just after META_START, so a tag matches whatever
		// data follows it.
		return string.Compare(text,1, tag,0, tag.Length,
							  StringComparison.InvariantCulture)==0;
	}
	
	/// <summary>
	/// Example: META_START + "&amp;color=red" + META_END returns "&amp;color=", matching the TAG_
	/// constants, and changes s to "red"; the trailing META_END is dropped.
	/// </summary>
	public static string TagAndData(ref string s)
	{
		int split_idx = s.IndexOf('=',1);
		if (split_idx==-1)
		{
			return null;
		}
		string tag = s.Substring(1,           split_idx);
		s          = s.Substring(split_idx+1, s.Length-1-(split_idx+1));
		return tag;
	}
	
	/// <summary>
	/// Returns the data part the same way TagAndData does, without returning the tag or changing
	/// the string.
	/// </summary>
	public static string GetMetaData(string s)
	{
		int split_idx = s.IndexOf('=',1);
		if (split_idx==-1)
		{
			return null;
		}
		return s.Substring(split_idx+1, s.Length-1-(split_idx+1));
	}
	
	public struct DisplayElement
    {
		public GUIStyle guiStyle;
		public string   text;
		public Rect     rect;    // rect for the element computed in screen space
		
		/// <summary>
		/// Uses the element's horizontal extent together with the line-based vertical range in
		/// yMinL and yMaxL.
		/// </summary>
		public Rect     rectL
		{
			get {
				return Rect.MinMaxRect(rect.xMin, yMinL, rect.xMax, yMaxL);
			}
		}
		
		public object   state;   // guiStyle state
		
		public int		yMinL;
		public int		yMaxL;
		
		public override string ToString()
		{
			return text;
		}
		
		public bool IsMeta
		{
			get
			{
				return text[0]              ==TextWithFields.META_START &&
					   text[text.Length-1]==TextWithFields.META_END;
			}
		}
	}
	
	public class DisplayLine
	{
		public List<DisplayElement> elements;
		public Rect                 rect;
		public GUIStyle zero_style;
		public object   zero_state;
		public bool can_fold;
		public int fold_level;
		public int fold_count;
		public int iL;
		public int iE;
		public int indentation;
		public bool isAllWhitespace;
		
		public bool is_folded
		{
			get {
				// A line with zero or negative height counts as folded.
				return ((int)rect.height <= 0);
			}
		}
		
		public string indentation_text
		{
			// Joins the text of the first indentation elements, so indentation counts elements,
			// not characters.
			get {
				StringBuilder sb = new StringBuilder();
				for (int i = 0; i < indentation; ++i) {
					sb.Append(elements[i].text);
				}
				return sb.ToString();
			}
		}
	}
	
	public class SerializerState
	{
				public DisplayLine dLine;
				
		public string             line;
		
		public GUIStyle						base_style;
		public Dictionary<object, GUIStyle> styles;
		
		public object                       state;
		
		public int						iL0;
		public int						iE0;
		public int						iL1;
		public int						iE1;
		
		public IList<string>			lines;
		public IList<DisplayLine>		dLines;
			
		public bool 					for_clipboard;
		
		public string 				    newline;
		
		public string					result;
		
		public SerializerState()
		{
			// Only styles is created here; the caller must fill in the other fields before use.
			styles = new Dictionary<object, GUIStyle>();
		}
	}
}
