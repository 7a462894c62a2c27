/*
 * Holds the outcome of one authentication query; its values are fixed once by the constructor.
 * Code, Message and Reason carry helper-supplied values only when HasDetails is true. Otherwise
 * the producers in this code pass 0 and empty strings.
 */
namespace App.RemoteConnections
{
    public class AuthResult
    {
        private readonly int code;

        private readonly bool succeeded;
        private readonly string reason;
        private readonly string message;
        private readonly bool hasDetails;

        public AuthResult(bool succeeded, bool hasDetails, int code, string message, string reason)
        {
            this.succeeded = succeeded;
            this.hasDetails = hasDetails;
            this.code = code;
            this.message = message;
            this.reason = reason;
        }

        public int Code
        {
            get { return code; }
        }

        public bool Succeeded
        {
            get { return succeeded; }
        }

        public string Reason
        {
            get { return reason; }
        }

        public string Message
        {
            get { return message; }
        }

        public bool HasDetails
        {
            get { return hasDetails; }
        }
    }
}
