// A stand-in for the app maker's framework (mikonboard.shared.logic / mikonboard.shared.Helpers), written
// from its callers in src/ZenbeFen: the exception for failed domain operations and exception texts.
using System.Text;
using mikonboard.shared.Helpers;

namespace mikonboard.shared.logic
{
    /// <summary>An operation the user asked for failed; Message is for the user, TechnicalDetails for the log.</summary>
    public class InvalidDomainOperationException : Exception
    {
        public InvalidDomainOperationException(string message)
            : base(message)
        {
        }

        public InvalidDomainOperationException(string message, Exception innerException)
            : base(message, innerException)
        {
            TechnicalDetails = innerException?.GetFullMessage();
        }

        public InvalidDomainOperationException(string message, string technicalDetails)
            : base(message)
        {
            TechnicalDetails = technicalDetails;
        }

        public string TechnicalDetails { get; }

        public string GetMessageWithTechnicalDetails()
            => string.IsNullOrWhiteSpace(TechnicalDetails) ? Message : $"{Message} (Technical details: {TechnicalDetails})";
    }
}

namespace mikonboard.shared.Helpers
{
    public static class ExceptionExtensions
    {
        /// <summary>The messages of the exception and all its inner exceptions, outermost first.</summary>
        public static string GetFullMessage(this Exception exception, string separator = " ---> ")
        {
            var text = new StringBuilder();
            for (var e = exception; e != null; e = e.InnerException)
            {
                if (text.Length > 0) text.Append(separator);
                text.Append(e.Message);
            }
            return text.ToString();
        }

        /// <summary>The full message followed by the exception's type, messages and stack traces.</summary>
        public static string GetFullMessageWithStackTrace(this Exception exception)
            => exception == null ? string.Empty : exception.GetFullMessage() + Environment.NewLine + exception;
    }
}
