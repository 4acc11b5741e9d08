using Microsoft.Maui.Handlers;

namespace ZenbeFen.Handlers;

/// <summary>
/// Platform handler of <see cref="Cenovka.Controls.CustomDatePicker"/>: the control shows its
/// nullable date through the date picker's own Date and Format.
/// </summary>
public class CustomDatePickerHandler : DatePickerHandler
{
}
