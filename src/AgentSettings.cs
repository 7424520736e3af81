/*
 * Plain mutable holder for eight settings: four integers (priority, attempt limit, batch size,
 * flags), two long offsets and two strings. Each internal property reads or writes its backing
 * field directly, so a value set is returned unchanged and nothing is validated or derived.
 */
using System;

internal sealed class AgentSettings
{
    private int priority;

    private int maxAttempts;

    private int batchSize;

    /// <summary>
    /// The setters keep any long value, including negatives or a start offset greater than the end
    /// offset; any range rule belongs to the callers.
    /// </summary>
    private long startOffset;

    private long endOffset;

    /// <summary>
    /// Both string fields stay null until assigned.
    /// </summary>
    private string label;

    private string description;

    private int flags;


    internal int Priority
    {
        get
        {
            return priority;
        }

        set
        {
            priority = value;
        }
    }
    internal int MaxAttempts
    {
        get
        {
            return maxAttempts;
        }

        set
        {
            maxAttempts = value;
        }
    }
    internal int BatchSize
    {
        get
        {
            return batchSize;
        }

        set
        {
            batchSize = value;
        }
    }
    internal long StartOffset
    {
        get
        {
            return startOffset;
        }

        set
        {
            startOffset = value;
        }
    }

    internal long EndOffset
    {
        get
        {
            return endOffset;
        }

        set
        {
            endOffset = value;
        }
    }
    internal string Label
    {
        get
        {
            return label;
        }

        set
        {
            label = value;
        }
    }

    internal string Description
    {
        get
        {
            return description;
        }

        set
        {
            description = value;
        }
    }

    internal int Flags
    {
        get
        {
            return flags;
        }

        set
        {
            flags = value;
        }
    }

    /// <summary>
    /// Leaves every field at its default: zero for the numeric fields and null for both strings.
    /// </summary>
    public AgentSettings()
    {
    }
}
