/// <summary>
/// Declares an invocation contract that reports a size and ready and busy flags, plus two plain
/// value structs: one pairs a page index with a state object, the other pairs a row with a column.
/// </summary>
interface IDynamicInvoker
{
        long Size { get; }
        bool IsReady { get; }
        bool IsBusy { get; }
        object Invoke(object target, object[] arguments);
}
struct StateSlot
{
        public int PageIndex;
        public object State;
}
struct CellPosition
{
        public int Row;
        public int Column;
}
