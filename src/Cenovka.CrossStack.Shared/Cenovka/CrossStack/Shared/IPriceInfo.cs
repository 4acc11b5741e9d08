namespace Cenovka.CrossStack.Shared;


/// <summary>
/// SQL class name: TaskStoredCollectionLogicInAuditorApp, interface was renamed by over-architecture: non-configs ;)
/// Was part of: EQSType7TaskStoredCollectionLogicConfig.cs
/// </summary>
public interface IPriceInfo : ICF_Price
{
    /// <summary>
    /// Expected price is also an int, so it has to be compared on the same integer scale as
    /// CF_ActualPrice.
    /// </summary>
    int? ExpectedPrice { get; set; }
}
