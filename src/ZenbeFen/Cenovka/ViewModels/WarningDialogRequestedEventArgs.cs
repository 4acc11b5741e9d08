/*
 * Carries resource names, not translated text, for a warning dialog, together with the callback to
 * run when it closes.
 */
using System;

namespace Cenovka.ViewModels;

/// <summary>
/// Tract which resource def to show
/// </summary>
public class WarningDialogRequestedEventArgs : EventArgs
{
    /// <summary>
    /// The reject button name is optional and defaults to null.
    /// </summary>
    public WarningDialogRequestedEventArgs(string titleResourceName, string messageResourceName, Action<bool> onClosed, string completeButtonResourceName, string rejectButtonResourceName = null)
    {
        this.TitleResourceName = titleResourceName;
        this.MessageResourceName = messageResourceName;
        this.OnClosed = onClosed;
        this.CompleteButtonResourceName = completeButtonResourceName;
        this.RejectButtonResourceName = rejectButtonResourceName;
    }

    public string TitleResourceName { get; set; }

    public string MessageResourceName { get; set; }

    /// <summary>
    /// OnClosed receives the user's choice as a bool. Unlike the button names, the title, message
    /// and callback can still be changed after construction.
    /// </summary>
    public Action<bool> OnClosed { get; set; }
    public string CompleteButtonResourceName { get; }
    public string RejectButtonResourceName { get; }
}
