namespace Cenovka.CrossStack.Shared
{
    /// <summary>
    /// Represents the possible actions for a task when only confirmation is needed (e.g. on iPad/DeviceClientApp/AuditHelios2)
    /// </summary>
    public enum OnlyConfirmationAction
    {
        /// <summary>
        /// Numeric values are spaced by five, leaving room for values between them.
        /// </summary>
        None = 0, // default value, no action (just OK button in a dialog or no action)
        Confirmation = 5,
    }
}
