/*
 * Derives a daily numeric supervisor code from a date and checks a supplied code against it.
 * CheckSupervisorCodeForToday recomputes the code through GetSupervisorCodeForToday and compares
 * the two, and it throws once the instance has been disposed.
 */
using System;


namespace Cenovka.CrossStack.Shared
{
    public class SupervisorCodeService : ISupervisorCodeService, IDisposable
    {

        public bool CheckSupervisorCodeForToday(int providedSupervisorCode, DateTimeOffset dateTime)
        {
            VerifyNotDisposed();

            var actualCode = GetSupervisorCodeForToday(dateTime);

            return actualCode == providedSupervisorCode;

        }

        /// <summary>
        /// Only Day, Month and Year of the given offset are used, so the code is fixed for the
        /// whole calendar day in that offset. Integer division drops the fraction of Year*5/21, and
        /// % 100000 keeps the result within 0 to 99999.
        /// </summary>
        public int GetSupervisorCodeForToday(DateTimeOffset dateTime)
        {
            //this is not the best algorithm, but for a weak SC is enough :-)

            int result = ((dateTime.Day * dateTime.Day * 131) +
                          (dateTime.Month * dateTime.Month * dateTime.Month * 2) +
                          (dateTime.Year * 5 / 21)) % 100000;

            return result;
        }

        #region BaseDisposable
        protected void VerifyNotDisposed()
        {
            if (_isDisposed)
                throw new ObjectDisposedException("SupervisorCodeService");
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _isDisposed = true;
            }
        }

        private bool _isDisposed = false;


        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
