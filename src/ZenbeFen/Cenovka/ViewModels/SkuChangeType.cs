namespace Cenovka.ViewModels
{
    /// <summary>
    /// What TaskViewModel.ChangeCommand lets the auditor change on a free item; the command takes
    /// the name as its parameter ("Ean" or "Desc").
    /// </summary>
    public enum SkuChangeType
    {
        Ean,
        Desc
    }
}
