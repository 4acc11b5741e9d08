namespace Cenovka.CrossStack.Shared;

/// <summary>
/// Claim type names that must stay identical on every side that reads or writes these claims.
/// </summary>
public static class ClaimsNames
{
    /// <summary>
    /// Value is international company IDs, allowed for projects. Multiple roles allowed in one project with comma separation. Optional.
    /// </summary>
    public const string AssociatedAuditorId = "asc_aud";

    /// <summary>
    /// Format: guid,guid,guid., e.g. 2d478b97-44a1-ed11-8bf3-00155deea08f,2d478b97-44a1-ee21-daf3-00155deea08f
    /// </summary>
    public const string ProjectsWithAuditorAccess = "p-aud";
}
