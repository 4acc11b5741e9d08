/*
 * One row of the searchable catalog: an identifier, an optional NanKey, a description, a module
 * and a product group, an insertion order index and ten optional characteristic strings. Every
 * text field except NanKey is limited to 255 characters. Module, ProductGroup and Characteristic1
 * to Characteristic10 match by name the UseSearchableCatalog flags in
 * ICollectableSetServerAndClientSharedConfiguration.
 */
namespace Cenovka.CrossStack.Shared.DTO;


/// <summary>
/// Table: SearchableCatalogItem
/// </summary>
public class SearchableCatalogItemDto
{
    public System.Guid Id { get; set; }
    public string? NanKey { get; set; }
    [System.ComponentModel.DataAnnotations.StringLength(255)]
    public string Description { get; set; } = null!;
    [System.ComponentModel.DataAnnotations.StringLength(255)]
    public string Module { get; set; } = null!;
    [System.ComponentModel.DataAnnotations.StringLength(255)]
    public string ProductGroup { get; set; } = null!;
    /// <summary>
    /// A plain int, so it is 0 when it is not sent.
    /// </summary>
    public int InsertOrderIndex { get; set; }
    [System.ComponentModel.DataAnnotations.StringLength(255)]
    public string? Characteristic1 { get; set; }
    [System.ComponentModel.DataAnnotations.StringLength(255)]
    public string? Characteristic2 { get; set; }
    [System.ComponentModel.DataAnnotations.StringLength(255)]
    public string? Characteristic3 { get; set; }
    [System.ComponentModel.DataAnnotations.StringLength(255)]
    public string? Characteristic4 { get; set; }
    [System.ComponentModel.DataAnnotations.StringLength(255)]
    public string? Characteristic5 { get; set; }
    [System.ComponentModel.DataAnnotations.StringLength(255)]
    public string? Characteristic6 { get; set; }
    [System.ComponentModel.DataAnnotations.StringLength(255)]
    public string? Characteristic7 { get; set; }
    [System.ComponentModel.DataAnnotations.StringLength(255)]
    public string? Characteristic8 { get; set; }
    [System.ComponentModel.DataAnnotations.StringLength(255)]
    public string? Characteristic9 { get; set; }
    [System.ComponentModel.DataAnnotations.StringLength(255)]
    public string? Characteristic10 { get; set; }
}
