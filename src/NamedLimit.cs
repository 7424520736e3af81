/// <summary>
/// Holds a workspace name and a count, both assigned once by the constructor.
/// </summary>
internal sealed class NamedLimit
{
    private readonly string workspace = "";
    private readonly int count = IntConstants.Value(49);

    internal NamedLimit(string workspace, int count)
    {
        this.workspace = workspace;
        this.count = count;
    }
}
