namespace ZenbeFen.Services;

/// <summary>
/// Turns supervisor mode on or off for the session.
/// </summary>
public interface IZenbeFenSessionSetter
{
    bool IsInSupervisorMode { get; set; }
}
