/*
 * Shows an alert whose title, message and single button text come from the translator keys
 * ComingSoon, SorryFeatureNotHere and Cancel.
 */
using System.Threading.Tasks;
using Microsoft.Maui.Controls;

namespace Cenovka.Utilities;

public static class DevHelper
{
    public static Task ComingSoon(this Page page)
    {
        return page.DisplayAlert(Translator.GetText("ComingSoon"), Translator.GetText("SorryFeatureNotHere"), Translator.GetText("Cancel"));
    }
}
