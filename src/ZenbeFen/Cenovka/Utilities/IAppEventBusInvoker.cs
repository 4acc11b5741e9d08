namespace Cenovka.Utilities;

/// <summary>
/// Raises the events of IAppEventBus.
/// </summary>
public interface IAppEventBusInvoker
{
    void RaiseUserTokenChanged();
}
