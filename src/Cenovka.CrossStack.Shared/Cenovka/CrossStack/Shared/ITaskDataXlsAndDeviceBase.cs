namespace Cenovka.CrossStack.Shared;

/// <summary>
/// Common base of the task shapes that the spreadsheet and the device share.
/// </summary>
public interface ITaskDataXlsAndDeviceBase
{
}
