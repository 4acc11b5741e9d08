namespace Cenovka.Utilities;

/// <summary>
/// Opens the sign-in or sign-out page outside the app's own WebView.
/// </summary>
public interface ILoginExtension
{
    /// <summary>
    /// Starts opening the page; the result comes back through the callback URL.
    /// </summary>
    Task BeginOpenPageAsync(string startUri, string callbackUrl);
}
