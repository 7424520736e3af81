using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

internal sealed class StringHelpers
{
	internal static bool StartsWithXmlDeclaration(string xml)
	{
		return xml.Trim().StartsWith(ResourceStrings.GetString(96301), StringComparison.OrdinalIgnoreCase);
	}

	internal static string NormalizeLineBreaks(string str)
	{
		return str.Replace(ResourceStrings.GetString(96291), ResourceStrings.GetString(96319)).Replace(ResourceStrings.GetString(96314), ResourceStrings.GetString(96304)).Replace(ResourceStrings.GetString(96352), ResourceStrings.GetString(97229))
			.Replace(ResourceStrings.GetString(97231), ResourceStrings.GetString(97221))
			.Replace(ResourceStrings.GetString(97244), ResourceStrings.GetString(97263));
	}

	internal static string RemoveWhitespace(string str)
	{
		return Regex.Replace(str, ResourceStrings.GetString(97258), ResourceStrings.GetString(97255));
	}

	internal static string ReplaceSelectClause(string sql, string selectClause)
	{
		string text = sql;
		int whereIndex = sql.IndexOf(ResourceStrings.GetString(97249), StringComparison.OrdinalIgnoreCase);
		if (whereIndex > 0)
		{
			text = sql.Substring(whereIndex);
			text = selectClause + ResourceStrings.GetString(97279) + text;
		}
		return text;
	}

	internal static string BuildCharFilter(string fieldNameStr, string itemsStr, bool handleEmptyFieldValues = false)
	{
		string text = "";
		if (itemsStr.Length <= 1)
		{
			if (itemsStr.Length == 0)
			{
				text = ResourceStrings.GetString(97034) + fieldNameStr + ResourceStrings.GetString(97028);
			}
			else if (itemsStr.Length == 1)
			{
				text = string.Format(ResourceStrings.GetString(97054), fieldNameStr, itemsStr[0]);
			}
			if (handleEmptyFieldValues)
			{
				text = text.Replace(ResourceStrings.GetString(97068), ResourceStrings.GetString(97064));
			}
			return text;
		}
		string values = "";
		for (int i = 0; i < itemsStr.Length; i++)
		{
			values += string.Format(ResourceStrings.GetString(96811), itemsStr[i]);
		}
		char[] trimChar = new char[1] { (char)IntConstants.Value(30) };
		values = values.Trim(trimChar);
		text = ResourceStrings.GetString(97034) + fieldNameStr + ResourceStrings.GetString(95037) + values + ResourceStrings.GetString(95028);
		if (handleEmptyFieldValues)
		{
			text = text.Replace(ResourceStrings.GetString(95027), ResourceStrings.GetString(95054));
		}
		return text;
	}

	internal static string BuildIntList(string fieldNameStr, List<int> items, bool handleEmptyFieldValues = false)
	{
		if (items == null)
		{
			return "";
		}
		if (items.Count == 1)
		{
			return string.Format(ResourceStrings.GetString(93317), fieldNameStr, items[0]);
		}
		string text = "";
		foreach (int current in items)
		{
			text += string.Format(ResourceStrings.GetString(93432), current);
		}
		char[] trimChar = new char[1] { (char)IntConstants.Value(30) };
		text = text.Trim(trimChar);
		string result = ResourceStrings.GetString(93431) + fieldNameStr + ResourceStrings.GetString(93425) + text + ResourceStrings.GetString(93199);
		if (handleEmptyFieldValues)
		{
			result = result.Replace(ResourceStrings.GetString(93214), ResourceStrings.GetString(94194));
		}
		return result;
	}

	internal static string BuildStringList(string fieldNameStr, List<string> items, bool handleEmptyFieldValues = false)
	{
		if (items == null)
		{
			return "";
		}
		if (items.Count == 1)
		{
			return ResourceStrings.GetString(93998) + fieldNameStr + ResourceStrings.GetString(93985) + items[0] + ResourceStrings.GetString(94066);
		}
		items = items.Select((string value) => ResourceStrings.GetString(92959) + value + ResourceStrings.GetString(92959)).ToList();
		string text = string.Join(ResourceStrings.GetString(92173), items);
		string result = ResourceStrings.GetString(93998) + fieldNameStr + ResourceStrings.GetString(92188) + text + ResourceStrings.GetString(92186);
		if (handleEmptyFieldValues)
		{
			result = result.Replace(ResourceStrings.GetString(92276), ResourceStrings.GetString(93099));
		}
		return result;
	}
}
