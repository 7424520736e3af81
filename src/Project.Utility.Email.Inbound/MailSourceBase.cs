/*
 * Declares an abstract mail source implementing IMailInbox whose subclasses must override
 * DeleteMessage, plus delegate types for status and progress callbacks.
 */
using MailKit;

internal abstract partial class MailSourceBase : IMailInbox
{
    public abstract bool DeleteMessage(UniqueId uniqueId);

    protected MailSourceBase()
    {
    }
}

internal sealed class MailCallbacks
{
    internal delegate void StatusCallback(string status);
    internal delegate void ProgressCallback(string status, int index, int total);
    internal delegate void DetailedProgressCallback(string filename, int index, int total, int idx);
}
