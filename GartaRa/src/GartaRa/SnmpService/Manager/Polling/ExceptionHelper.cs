/*
 * Adds a logger extension that picks the level from the exception. Timeouts from either the SNMP
 * library or the runtime are logged as warnings. So is an SnmpException whose message contains the
 * NoSuchName code name. Every other exception is logged as an error.
 */
using System;
using log4net;
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Messaging;

namespace GartaRa.SnmpService.Manager.Polling
{
    public static class ExceptionHelper
    {
        public static void LogException(this ILog log, string message, Exception e)
        {
            if(IsWarnException(e))
            {
                log.Warn(message, e);
            }
            else
            {
                log.Error(message, e);
            }
        }

        private static bool IsWarnException(Exception e)
        {
            if (e is Lextm.SharpSnmpLib.Messaging.TimeoutException || e is System.TimeoutException)
            {
                return true;
            }

            if (e is SnmpException snmpException)
            {
                // This is a text match on the message, so an SnmpException that does not name the
                // code there is logged as an error.
                return snmpException.Message.Contains(ErrorCode.NoSuchName.ToString());
            }

            return false;
        }
    }
}
