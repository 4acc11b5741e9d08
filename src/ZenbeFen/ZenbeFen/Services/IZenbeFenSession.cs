namespace ZenbeFen.Services;

/// <summary>
/// Read-only state of the running app session.
/// </summary>
public interface IZenbeFenSession
{
    /// <summary>
    /// True only while supervisor mode was requested and a user is logged in.
    /// </summary>
    bool IsInSupervisorMode { get; }

    string Version { get; }
}
