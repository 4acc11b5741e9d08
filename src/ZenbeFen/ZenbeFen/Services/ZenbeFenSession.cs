/*
 * Holds session state: supervisor mode is requested through the explicit setter interface, and the
 * version comes from version tracking with an assembly-version fallback.
 */
using System;

namespace ZenbeFen.Services;

public class ZenbeFenSession : IZenbeFenSession, IZenbeFenSessionSetter
{
    private readonly IZenbeFenSettings _zenbeFenSettings;
    private bool _isInSupervisorModeRequested = false;

    public ZenbeFenSession(IZenbeFenSettings zenbeFenSettings)
    {
        _zenbeFenSettings = zenbeFenSettings;
    }

    bool IZenbeFenSessionSetter.IsInSupervisorMode { get => _isInSupervisorModeRequested; set => _isInSupervisorModeRequested = value; }

    private string _version =>
        Microsoft.Maui.ApplicationModel.VersionTracking.Default.CurrentVersion;

    /// <summary>
    /// Logging out turns supervisor mode off without clearing the stored request, so it returns on
    /// the next login.
    /// </summary>
    public bool IsInSupervisorMode => _isInSupervisorModeRequested && _zenbeFenSettings.IsLoggedIn;

    public string Version => _version ?? "?.?.?-assembly:" + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version?.ToString();

    public Guid? InstallId => App.InstallationId;
}
