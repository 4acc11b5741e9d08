namespace ZenbeFen.Views;

/// <summary>
/// Shows the sign-in flow's status, busy indicator and errors from the inherited
/// AuthFlowViewModelBase binding context.
/// </summary>
public partial class StatusControl : ContentView
{
    public StatusControl()
    {
        InitializeComponent();
    }
}
