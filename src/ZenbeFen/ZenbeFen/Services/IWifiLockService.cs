/*
 * Switches a Wi-Fi lock on and off through two void calls.
 */
namespace ZenbeFen.Services;

public interface IWifiLockService
{
    void DisableWifiLock();

    void EnableWifiLock();
}
