using Xunit;

public class TextRulesTests
{
    [Fact]
    public void StripSectionEmptiesOnlyTheNamedSection()
    {
        string text = "a[BEGIN Note]secret[END Note]b";
        // The section name given as "INoteS" empties the Note section and keeps both markers.
        Assert.Equal("a[BEGIN Note][END Note]b", TemplateSections.StripSection(text, "INoteS"));
        Assert.Equal(text, TemplateSections.StripSection(text, "Other"));
        // An END marker before the BEGIN marker leaves the text unchanged.
        Assert.Equal("[END Note]x[BEGIN Note]", TemplateSections.StripSection("[END Note]x[BEGIN Note]", "Note"));
    }
}
