/*
 * Splits one line into text elements, taking combining character sequences into account, but
 * returns each META_START…META_END field as a single element so that embedded fields stay whole.
 */
using System.Collections.Generic;
using System.Globalization;

public partial class TextWithFields
{
	public static IEnumerable<string> ParseElements(string line)
	{
		if (string.IsNullOrEmpty(line))
		{
			yield break;
		}
		
		int[] indices = StringInfo.ParseCombiningCharacters(line);
		
		int indices_cnt = indices.Length;
		int iMax        = indices_cnt - 1;
		int i           = 0;
		while (i < indices_cnt)
		{
			int idx0 = indices[i];
			int idx1 = (i != iMax) ? indices[i + 1] : line.Length;
			
			char c = line[idx0];
			if (c == TextWithFields.META_START)
			{
				// The field extends to the last META_END before the next META_START; if there is
				// no META_END, META_START is returned by itself.
				int meta_length = idx1 - idx0;
				int j = i + 1;
				while (j < indices_cnt)
				{
					int _idx0 = indices[j];
					int _idx1 = (j != iMax) ? indices[j + 1] : line.Length;
					
					char _c = line[_idx0];
					if (_c == TextWithFields.META_END)
					{
						meta_length = _idx1 - idx0;
						i           = j;		// adjust main element parsing loop above
					}
					else if (_c == TextWithFields.META_START)
					{
						break;
					}
					
					j++;
				}
				
				yield return line.Substring(idx0, meta_length);
			}
			else
			{
				yield return line.Substring(idx0, idx1 - idx0);
			}
			
			i++;
		}
	}
}
