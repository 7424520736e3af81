/*
 * Pairs an integer code with its text in a small value type.
 */
#pragma warning disable 108


internal struct NoteEntry
{
	internal int Code;
	internal string Text;

	internal NoteEntry(int code, string text)
	{
		this.Code = code;
		this.Text = text;
	}
}
