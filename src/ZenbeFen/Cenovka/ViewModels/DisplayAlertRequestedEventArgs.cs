/*
 * Event data carrying an alert title and an optional message that defaults to null.
 */
using System;

namespace Cenovka.ViewModels
{
    public class DisplayAlertRequestedEventArgs : EventArgs
    {
        public string Title { get; set; }
        public string Message { get; set; } = null;
    }
};
