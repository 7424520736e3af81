/*
 * Holds one shared regex whose pattern text and option flags are looked up.
 */
using System.Text.RegularExpressions;

internal sealed partial class RegexHolder
{
    /// <summary>
    /// Created during type initialization, before the class is first used.
    /// </summary>
    internal static Regex HtmlMarkupPattern = new Regex(ResourceStrings.GetString(7710), (RegexOptions)IntConstants.Value(11));
}
