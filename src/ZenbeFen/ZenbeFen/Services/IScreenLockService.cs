/*
 * Turns keep-screen-on behaviour off and on through two void calls.
 */
namespace ZenbeFen.Services;

public interface IScreenLockService
{
    void DisableKeepScreenOn();

    void EnableKeepScreenOn();
}
