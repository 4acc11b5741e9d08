#nullable disable

namespace Cenovka.Utilities;

/// <summary>
/// Build properties for the current app build.
/// </summary>
public class XFormsBuildProperties
{
    #region Fields and properties

#if ReleasePreview
    public const string BuildConfigurationName = "ReleasePreview";
#endif

    public Color NavBarBackgroundColor { get; }
    public Color NavBarTextColor { get; }
    public string ProjectOverviewTitle { get; }
    public bool IsReleasePreviewBlockAlertEnabled { get; }

    #endregion
    #region Declarations

    public static readonly Color CaltaviaPurple = Color.FromArgb("#b21dac");
    public static readonly Color CaltaviaGreen = Color.FromArgb("#8dc63f");
    public static readonly Color CaltaviaRed = Color.FromArgb("#DD0014");
    public static readonly Color CaltaviaBlue = Color.FromArgb("#00AEEF");
    public static readonly Color CaltaviaBlack = Color.FromArgb("#000000");

    #endregion

    private XFormsBuildProperties()
    {
        ProjectOverviewTitle = "Instore Pricing Tool";
        NavBarBackgroundColor = CaltaviaBlue;
        NavBarTextColor = Color.FromArgb("#FFFFFF");
        IsReleasePreviewBlockAlertEnabled = false;

#if ReleasePreview
        NavBarBackgroundColor = CaltaviaRed;
        ProjectOverviewTitle = "PREVIEW - IPT";
        IsReleasePreviewBlockAlertEnabled = false;
#endif
    }

    #region Static properties

    /// <summary>
    /// Gets or sets all project build properties.
    /// </summary>
    public static XFormsBuildProperties Current = new();

    #endregion
}
