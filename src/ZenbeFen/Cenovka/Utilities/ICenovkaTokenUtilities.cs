namespace Cenovka.Utilities;

public interface ICenovkaTokenUtilities
{
    /// <summary>
    /// Replaces the stored sign-in state; if either token is null the user is signed out.
    /// </summary>
    void UpdateCenovkaSettingsFromTokens(string accessToken, string identityToken);
}
