namespace Cenovka.ViewModels
{
    /// <summary>
    /// What the auditor changes on a free item; the name is the parameter of TaskViewModel.ChangeCommand.
    /// </summary>
    public enum SkuChangeType
    {
        Ean,
        Desc
    }
}
