/*
 * Strips whitespace between adjacent tags and trims both ends.
 */
using System.Text.RegularExpressions;

namespace Library
{
	public class MyXMLText
	{
		static public string Collapse(string a_text)
		{
			return Regex.Replace(a_text, @">\s+<", "><").Trim();
		}
	}
}
