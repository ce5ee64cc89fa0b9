/*
 * Parses one received UDP datagram into a discovery result. A V3 report with no error, or the
 * first SNMP response with no error, makes the result valid and stores its request id; otherwise
 * Valid is false and RequestId is 0.
 */
using System.Net;
using System.Reflection;
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Messaging;
using Lextm.SharpSnmpLib.Security;
using ILog = log4net.ILog;
using LogManager = log4net.LogManager;

namespace GartaRa.SnmpService.Manager.Discoverer
{
    public struct SnmpDiscoveryResponse
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public readonly IPEndPoint Ip;
        public readonly bool Valid;
        public readonly int RequestId;
        public readonly Variable Variable;
        public readonly ReportMessage Report;

        public SnmpDiscoveryResponse(IPEndPoint ip, byte[] data)
        {
            this.Ip = ip;
            // A struct constructor must assign every field before it returns, so Report and, in
            // each branch, Variable and RequestId are set explicitly.
            this.Report = null;
            // Parsed with a new, empty UserRegistry; SharpSnmpLib may return several messages for
            // one datagram, and they are examined in order until one qualifies.
            foreach (ISnmpMessage message in MessageFactory.ParseMessages(data, 0, data.Length, new UserRegistry()))
            {
                SnmpType snmpType = message.TypeCode();
                if (snmpType == SnmpType.ReportPdu)
                {
                    this.Report = (ReportMessage)message;
                    this.RequestId = message.RequestId();
                    // A report with an error does not end parsing; if no later message qualifies,
                    // the final fallback again makes the result invalid and RequestId 0.
                    if (this.Report.Pdu().ErrorStatus.ToErrorCode() != ErrorCode.NoError)
                    {
                        Log.Debug($"Error: {this.Report.Pdu().ErrorStatus.ToErrorCode()}");
                        this.Valid = false;
                    }
                    else
                    {
                        // A clean report is what a V3 discovery returns, so it counts as valid
                        // without any Variable.
                        this.Valid = true;
                        this.Variable = null;
                        return;
                    }
                }
                else if (snmpType != SnmpType.ResponsePdu)
                {
                    Log.Debug($"Wrong type code: {message.Pdu().TypeCode}");
                }
                else
                {
                    ResponseMessage responseMessage = (ResponseMessage)message;
                    // A response carrying an error is skipped in the same way, so a later response
                    // in the same datagram can still make the result valid.
                    if (responseMessage.ErrorStatus != ErrorCode.NoError)
                    {
                        Log.Debug($"Error status: {responseMessage?.ErrorStatus}");
                        continue;
                    }
                    // Only the first variable is kept, since a discovery GetRequest asks for one.
                    this.Variable = responseMessage.Variables()[0];
                    this.RequestId = responseMessage.RequestId();
                    this.Valid = true;
                    return;
                }
            }
            Log.Debug("Response message was not parsed");
            this.Valid = false;
            this.Variable = null;
            this.RequestId = 0;
        }
    }
}
