/*
 * Holds an optional items count for pagination, null unless set.
 */
namespace Cenovka.ViewModels
{
    public class PaginationParameter
    {
        public string? ItemsCount { get; set; } = null;
    }
}
