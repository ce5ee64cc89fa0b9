using System;
using System.Net;
using System.Net.Sockets;
using Lextm.SharpSnmpLib.Messaging;

namespace GartaRa.SnmpService.TransactionalPolling
{
    public static class SharpSnmpLibRetry
    {
        /// <summary>
        /// maxRetries is the total number of attempts, not extra ones after the first, so 4 means
        /// at most four calls. Only timeouts are retried; any other exception leaves at once. After
        /// the last timeout the original exception is rethrown.
        /// </summary>
        public static T SharpSnmpLibTimeoutRetry<T>(Func<T> request, int maxRetries = 10)
        {
            var attempts = 0;
            while (attempts < maxRetries)
            {
                try
                {
                    return request();
                }
                catch (Lextm.SharpSnmpLib.Messaging.TimeoutException)
                {
                    attempts++;
                    if (attempts >= maxRetries)
                    {
                        throw;
                    }
                }
            }

            // Reached only when maxRetries is zero or less, because then request is never called.
            throw new Exception();
        }

        /// <summary>
        /// Get Response for GET request, socket and receiver should be defined
        /// </summary>
        public static ISnmpMessage GetResponseWithRetry(this GetRequestMessage message, int timeout, IPEndPoint receiver, Socket udpSocket, int retries = 4)
        {
            // All overloads default to four attempts, each waiting up to timeout milliseconds.
            return SharpSnmpLibTimeoutRetry(() => message.GetResponse(timeout, receiver, udpSocket), retries);
        }

        /// <summary>
        ///  Get Response for GET message, receiver should be defined
        /// </summary>
        public static ISnmpMessage GetResponseWithRetry(this GetRequestMessage message, int timeout, IPEndPoint receiver, int retries = 4)
        {
            return SharpSnmpLibTimeoutRetry(() => message.GetResponse(timeout, receiver), retries);
        }
        
        /// <summary>
        /// Get Next Response for GET request, socket and receiver should be defined
        /// </summary>
        public static ISnmpMessage GetResponseWithRetry(this GetNextRequestMessage message, int timeout, IPEndPoint receiver, Socket udpSocket, int retries = 4)
        {
            return SharpSnmpLibTimeoutRetry(() => message.GetResponse(timeout, receiver, udpSocket), retries);
        }

        /// <summary>
        ///  Get Next Response for GET message, receiver should be defined
        /// </summary>
        public static ISnmpMessage GetResponseWithRetry(this GetNextRequestMessage message, int timeout, IPEndPoint receiver, int retries = 4)
        {
            return SharpSnmpLibTimeoutRetry(() => message.GetResponse(timeout, receiver), retries);
        }
    }
}
