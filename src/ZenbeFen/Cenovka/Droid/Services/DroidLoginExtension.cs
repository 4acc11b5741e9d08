/*
 * Starts Android web authentication for the login flow and offers page events that subclasses can
 * raise through the protected Raise helpers. IsLoginExtensionAvailable is always true here.
 */
using Cenovka.Utilities;
using Microsoft.Maui.Authentication;
using System.Diagnostics;

namespace Cenovka.Droid.Services
{
    public class DroidLoginExtension : ILoginExtension
    {
        public static void SetMainActivity()
        {
        }

        public event EventHandler<EventArgs> PageFailed;
        public event EventHandler<EventArgs> PageLoading;
        public event EventHandler<EventArgs> PageLoaded;

        public bool IsLoginExtensionAvailable => true;

        /// <summary>
        /// A blank callback URL is traced and rejected with InvalidOperationException, and a
        /// malformed startUri makes the Uri constructor throw. The authentication task is not
        /// awaited, so this method returns a completed task while authentication is still running
        /// and never reads its result.
        /// </summary>
        public Task BeginOpenPageAsync(string startUri, string? callbackUrl)
        {
            if (string.IsNullOrWhiteSpace(callbackUrl))
            {
                Trace.TraceError("BeginOpenPageAsync - Callback url is not set.");
                throw new InvalidOperationException("Callback url is not set."); ;
            }


            var sUri = new Uri(startUri);

            WebAuthenticator.AuthenticateAsync(sUri, new Uri(callbackUrl));

            return Task.FromResult(true);
        }

        protected virtual void RaisePageLoaded()
        {
            PageLoaded?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void RaisePageLoading()
        {
            PageLoading?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void RaisePageFailed()
        {
            PageFailed?.Invoke(this, EventArgs.Empty);
        }


    }
}
