namespace Cenovka.ViewModels;
/// <summary>
/// Validation rules exposed as constants => visible both to the UI (validation) and VM (CopyDataFrom pre-copy validation)
/// </summary>
public class TaskViewModelValidation
{
    /// <summary>
    /// Instance getters rather than const so the UI can bind to them; these values are the limits
    /// checked both on input and before a copy.
    /// </summary>
    public int CF_CountryOfOriginMaxLength { get; } = 50;
    public int CF_PromoNoteMaxLength { get; } = 1024;
    public int CF_DescriptionMaxLength { get; } = 255;
    public int CF_PromoTypeFreeTextMaxLength { get; } = 255;
    public int CF_ManufacturerMaxLength { get; } = 50;
    public int CF_EANMaxLength { get; } = 50;
    public int CF_SizeUnitMaxLength { get; } = 20;
    public int CF_VolumeUnitMaxLength { get; } = 20;
    public int CF_CalibreFreeTextMaxLength { get; } = 50;
    public int CF_ColourMaxLength { get; } = 50;
    public int CF_FlavourMaxLength { get; } = 50;
    public int CF_PackageTypeMaxLength { get; } = 50;
    public int CF_NoteMaxLength { get; } = 1024;
    /// <summary>
    /// One limit shared by all five custom free-text fields.
    /// </summary>
    public int CF_CustomCollectableFreeTextFieldsMaxLength { get; } = 255;
}
