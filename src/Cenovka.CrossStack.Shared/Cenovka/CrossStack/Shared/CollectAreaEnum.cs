namespace Cenovka.CrossStack.Shared;

/// <summary>
/// Indicates whether Area field(s) should be collected for representative task.
/// </summary>
public enum CollectAreaEnum
{
    /// <summary>
    /// Do not collect Area.
    /// </summary>
    None = 0,

    /// <summary>
    /// Collect AreaName ("A" property) only.
    /// </summary>
    AreaNameOnly = 5,

    /// <summary>
    /// Collect AreaName ("A" property) and AreaIndex ("B" property).
    /// </summary>
    AreaNameAndIndex = 10
}
