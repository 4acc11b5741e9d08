/*
 * Publishes a parameterless UserTokenChanged notification. RaiseUserTokenChanged fires it with the
 * bus as sender, and only when a handler is subscribed.
 */
using System;

namespace Cenovka.Utilities;

public class AppEventBus : IAppEventBus, IAppEventBusInvoker
{
        public event EventHandler<EventArgs> UserTokenChanged;

        public virtual void RaiseUserTokenChanged()
        {
            this.UserTokenChanged?.Invoke(this, EventArgs.Empty);
        }
}
