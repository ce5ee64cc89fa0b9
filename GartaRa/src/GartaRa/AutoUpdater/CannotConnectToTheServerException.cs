using System;

namespace GartaRa.AutoUpdater
{
    /// <summary>
    /// The server could not be reached: no connection, or no answer in time.
    /// </summary>
    public class CannotConnectToTheServerException : Exception
    {
        public CannotConnectToTheServerException(Exception innerException)
            : base("Cannot connect to the server", innerException)
        {
        }

        public CannotConnectToTheServerException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
