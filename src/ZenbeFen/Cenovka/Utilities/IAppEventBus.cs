namespace Cenovka.Utilities;

/// <summary>
/// App-wide events to listen to; raising them goes through IAppEventBusInvoker.
/// </summary>
public interface IAppEventBus
{
    event EventHandler<EventArgs> UserTokenChanged;
}
