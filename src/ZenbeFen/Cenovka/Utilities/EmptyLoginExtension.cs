#nullable disable
using IdentityModel.OidcClient;

namespace Cenovka.Utilities;

#region EmptyLoginExtension (implementation)

/// <summary>
/// An empty login extension.
/// </summary>
public class EmptyLoginExtension : ILoginExtension
{
    /// <summary>
    /// Reports false, meaning this extension offers no sign-in page.
    /// </summary>
    public Task<bool> InitializeAsync()
    {
        return Task.FromResult(false);
    }

    /// <summary>
    /// Always throws, so callers must not open a page through this extension.
    /// </summary>
    public Task BeginOpenPageAsync(string startUri, string callbackUrl)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// Call when the page failed to load.
    /// </summary>
    public event EventHandler<EventArgs> PageFailed;

    /// <summary>
    /// Call when the page is loading.
    /// </summary>
    public event EventHandler<EventArgs> PageLoading;

    /// <summary>
    /// Call when the page has finished loading.
    /// </summary>
    public event EventHandler<EventArgs> PageLoaded;

    /// <summary>
    /// Lets subclasses raise the events; nothing happens while there are no subscribers.
    /// </summary>
    protected virtual void RaisePageFailed()
    {
        PageFailed?.Invoke(this, EventArgs.Empty);
    }

    protected virtual void RaisePageLoading()
    {
        PageLoading?.Invoke(this, EventArgs.Empty);
    }

    protected virtual void RaisePageLoaded()
    {
        PageLoaded?.Invoke(this, EventArgs.Empty);
    }
}

#endregion
