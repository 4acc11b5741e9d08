/*
 * Reads and sets the app's culture, exchanged as a CultureInfo.
 */
using System.Globalization;

namespace ZenbeFen.Services;

public interface ILocalize
{
    CultureInfo GetCurrentCultureInfo();
    void SetLocale(CultureInfo ci);
}
