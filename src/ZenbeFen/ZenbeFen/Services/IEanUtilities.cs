namespace ZenbeFen.Services;

public interface IEanUtilities
{
    /// <summary>
    /// True when the code has a valid EAN/GTIN length (8 or 12-15 digits) and check digit.
    /// </summary>
    bool IsValidEanOrGtin(string code);
}
