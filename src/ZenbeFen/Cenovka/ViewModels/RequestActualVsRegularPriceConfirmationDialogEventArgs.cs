/*
 * Event args carrying a MoveNext flag, set in the constructor and writable afterwards.
 */
using System;

namespace Cenovka.ViewModels
{
    public class RequestActualVsRegularPriceConfirmationDialogEventArgs : EventArgs
    {
        public RequestActualVsRegularPriceConfirmationDialogEventArgs(bool moveNext)
        {
            MoveNext = moveNext;
        }

        public bool MoveNext { get; set; }
    }
}
