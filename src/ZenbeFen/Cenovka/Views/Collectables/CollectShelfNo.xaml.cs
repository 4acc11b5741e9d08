/*
 * Code-behind for a StackLayout whose child views are declared in its paired XAML markup.
 */
namespace Cenovka.Views.Collectables;

public partial class CollectShelfNo : StackLayout
{
    public CollectShelfNo()
    {
        InitializeComponent();
    }
}
