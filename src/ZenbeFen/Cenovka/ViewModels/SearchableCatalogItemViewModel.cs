/*
 * Plain data holder for one searchable catalog entry: server id, module, key, product group,
 * description and ten free characteristic strings, with no behaviour.
 */
namespace Cenovka.ViewModels
{
    public class SearchableCatalogItemViewModel
    {
        public string ServerId { get; set; } = null;
        public string Module { get; set; }
        public string NanKey { get; set; } = null;
        public string ProductGroup { get; set; }
        public string Description { get; set; } = null;

        public string Characteristic1 { get; set; }
        public string Characteristic2 { get; set; }
        public string Characteristic3 { get; set; }
        public string Characteristic4 { get; set; }
        public string Characteristic5 { get; set; }
        public string Characteristic6 { get; set; }
        public string Characteristic7 { get; set; }
        public string Characteristic8 { get; set; }
        public string Characteristic9 { get; set; }
        public string Characteristic10 { get; set; }
    }
}
