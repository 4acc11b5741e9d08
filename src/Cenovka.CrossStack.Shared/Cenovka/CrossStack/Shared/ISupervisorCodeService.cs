/*
 * A disposable contract that produces and checks an integer supervisor code for the day of a given
 * date and time.
 */
using System;

namespace Cenovka.CrossStack.Shared;

public interface ISupervisorCodeService : IDisposable
{
    public int GetSupervisorCodeForToday(DateTimeOffset dateTime);

    public bool CheckSupervisorCodeForToday(int supervisorCode, DateTimeOffset dateTime);
}
