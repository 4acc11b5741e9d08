/*
 * Holds one nullable selected view-model for each filterable catalog column: module, product group
 * and characteristics 1 to 10. These match the columns of SearchableCatalogItemEntity. Each
 * property stays null until it is set.
 */
using Cenovka.ViewModels;

namespace Cenovka.Model
{
    public class SelectedSearchableCatalogItemFilters
    {
        public ModuleViewModel? SelectedModule { get; set; }
        public ProductGroupViewModel? SelectedProductGroup { get; set; }
        public Characteristic1ViewModel? SelectedCharacteristic1 { get; set; }
        public Characteristic2ViewModel? SelectedCharacteristic2 { get; set; }
        public Characteristic3ViewModel? SelectedCharacteristic3 { get; set; }
        public Characteristic4ViewModel? SelectedCharacteristic4 { get; set; }
        public Characteristic5ViewModel? SelectedCharacteristic5 { get; set; }
        public Characteristic6ViewModel? SelectedCharacteristic6 { get; set; }
        public Characteristic7ViewModel? SelectedCharacteristic7 { get; set; }
        public Characteristic8ViewModel? SelectedCharacteristic8 { get; set; }
        public Characteristic9ViewModel? SelectedCharacteristic9 { get; set; }
        public Characteristic10ViewModel? SelectedCharacteristic10 { get; set; }
    }
}
