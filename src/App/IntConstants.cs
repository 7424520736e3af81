/// <summary>The program's pool of numeric constants.</summary>
internal static class IntConstants
{
    /// <summary>
    /// Filled once, when the class is first used; no code here writes to it afterwards.
    /// </summary>
    private static readonly int[] pool = CreatePool();

    private static int[] CreatePool()
    {
        int[] p = new int[124];
        // Slot order[i] gets the value i, so p[4] = 2 and p[13] = 3. Slots neither listed here nor
        // set below stay 0.
        int[] order = { 0, 1, 4, 13, 14, 15, 16, 9, 17, 18, 19, 20, 21, 22, 23, 10, 11, 24, 25, 26, 7, 27, 28, 12, 33, 34, 35, 36 };
        for (int i = 0; i < order.Length; i++)
            p[order[i]] = i;
        p[6] = 50;      // code and name column length
        p[8] = 100;     // title and audit column length
        p[29] = -1;
        p[30] = ',';
        p[31] = 4000;   // note text, file extension and parameter location length
        p[32] = 28;     // note column count
        p[41] = '.';
        p[42] = 110;    // POP3 port
        p[45] = 30000;  // mail client timeout (ms)
        p[46] = 65535;
        p[47] = 1000;
        p[49] = 10;
        p[50] = 100;    // host and thread name length
        p[51] = 24;     // audit event ids
        p[52] = 255;    // request subject length
        p[54] = 500;    // agent-event poll sleep (ms)
        p[60] = 65001;  // code page of saved raw mails (UTF-8)
        p[73] = 60;
        p[75] = 25;
        p[78] = ';';
        p[82] = 1;
        p[84] = 4000;   // parameter value length
        p[98] = 25;
        p[99] = 255;    // path and description length
        p[110] = 4000;  // long text length
        p[112] = 1440;
        p[113] = 366;   // days a due date may be moved on
        p[123] = 30;    // command timeout (s)
        return p;
    }

    /// <summary>
    /// k must be 0 to 123, or the array index throws.
    /// </summary>
    internal static int Value(int k) => pool[k];
}
