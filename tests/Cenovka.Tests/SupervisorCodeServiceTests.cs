/*
 * Checks the daily code on a fixed date: it must pass on that day only, and the next number must
 * fail.
 */
using Cenovka.CrossStack.Shared;

namespace Cenovka.Tests;

public class SupervisorCodeServiceTests
{
    [Fact]
    public void Only_the_code_of_the_day_passes()
    {
        using var service = new SupervisorCodeService();
        var today = new DateTimeOffset(2026, 12, 14, 9, 0, 0, TimeSpan.Zero);
        var code = service.GetSupervisorCodeForToday(today);

        Assert.True(service.CheckSupervisorCodeForToday(code, today));
        Assert.False(service.CheckSupervisorCodeForToday(code + 1, today));
        Assert.False(service.CheckSupervisorCodeForToday(code, today.AddDays(1)));
    }
}
