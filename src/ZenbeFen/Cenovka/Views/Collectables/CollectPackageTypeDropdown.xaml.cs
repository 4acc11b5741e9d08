/*
 * StackLayout code-behind whose constructor only builds its markup-declared child views.
 */
namespace Cenovka.Views.Collectables;

public partial class CollectPackageTypeDropdown : StackLayout
{
    public CollectPackageTypeDropdown()
    {
        InitializeComponent();
    }
}
