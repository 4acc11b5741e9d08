/*
 * Event data carrying one flag that tells a handler whether button borders should be reset.
 */
namespace Cenovka.ViewModels
{
    public class ButtonBorderRequestedEventArgs : EventArgs
    {
        public ButtonBorderRequestedEventArgs(bool resetBorders)
        {
            ResetBorders = resetBorders;
        }
        public bool ResetBorders { get; set; }
    }
}
