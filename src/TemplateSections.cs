internal sealed class TemplateSections {
	internal static string StripSection(string text, string sectionName) {
		string name = sectionName.Trim().TrimStart('I').TrimEnd('S');

		string startMarker = ResourceStrings.GetString(33494) + name + ResourceStrings.GetString(33492);
		int start = text.IndexOf(startMarker, System.StringComparison.Ordinal);
		if (start < 0) {
			return text;
		}

		string endMarker = ResourceStrings.GetString(33478) + name + ResourceStrings.GetString(33492);
		int end = text.IndexOf(endMarker, start, System.StringComparison.Ordinal);
		if (end <= start) {
			return text;
		}

		return text.Remove(start + startMarker.Length, end - start - startMarker.Length);
	}
}
