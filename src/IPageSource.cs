/// <summary>
/// Exposes pages by index: whether one exists, its Attachment and its offset.
/// </summary>
interface IPageSource
{
        bool HasPage(int index);
        Attachment GetPage(int index);
        long GetPageOffset(int index);
}
