/*
 * Polls one printer for a transactional poll and returns the printer result together with the raw
 * SNMP responses gathered along the way. TryPoll checks the location's CaptureMibDeviceIps
 * setting. A listed printer gets a full MIB walk from a configured or default root, and if that
 * walk fails with an exception the normal OID-task poll is added as fallback data. Any other
 * printer gets only the OID-task poll. Both poll paths catch their own errors and report them in
 * the result, and TransactionalPollResult turns the outcome into a MibReportDto that keeps one
 * value per OID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GartaRa.Data.CollectedData;
using log4net;
using Lextm.SharpSnmpLib.Messaging;
using GartaRa.SnmpService.Manager;
using GartaRa.SnmpService.Manager.Polling;
using GartaRa.SnmpService.Manager.Polling.Queries;
using System.Text.RegularExpressions;
using System.Reflection;
using Lextm.SharpSnmpLib;

namespace GartaRa.SnmpService.TransactionalPolling
{
    public static class TransactionalPoller
    {
        /// <summary>
        /// What separates the entries of CaptureMibDeviceIps.
        /// </summary>
        private static readonly char[] CaptureListSeparators = { '\r', '\n', ' ', ',', ';' };

        private static readonly ILog Log = LogManager.GetLogger
            (MethodBase.GetCurrentMethod().DeclaringType);

        public static TransactionalPollResult TryPoll(
            Data.CollectedData.IPoll poll,
            DiscoveredPrinter printer,
            ModelDescriptor modelDescriptor,
            EventLog events,
            PollTable pollTable,
            ISnmpChannelFactory snmpChannelFactory,
            IMacAddressResolver macAddressResolver,
            Dictionary<string, string> vendors,
            IEnvironmentSettings environmentSettings,
            IPollingConfiguration pollingConfiguration,
            Manager.SnmpCredentials printerCredentials
            )
        {
            var result = new TransactionalPollResult();

            DateTime startDateTime = DateTime.UtcNow;

            try
            {
                var captureMibDeviceIps = pollingConfiguration.LocationConfig.CaptureMibDeviceIps ?? "";

                // An entry selects this printer when it equals the IP exactly or starts with the
                // IP followed by @. A longer address that merely begins with the same digits does
                // not match, and empty entries from adjacent separators never match.
                if (captureMibDeviceIps.Split(CaptureListSeparators).Any(entry => entry == printer.IpAddress.ToString() || entry.StartsWith(printer.IpAddress + "@")))
                {
                    var root = ParsePollRoot(captureMibDeviceIps, printer.IpAddress.ToString());

                    result = PollFullMibwalk(poll, printer, modelDescriptor, events, pollTable, vendors, macAddressResolver, snmpChannelFactory, printerCredentials, root ?? "1.3.6.1");

                    // The fallback runs only when the walk recorded an exception; a walk that
                    // ended without one is returned as is. The fallback's responses are appended
                    // to the walk's Data, while IsSuccess, Exception and PrinterPollResult stay
                    // those of the full walk.
                    if (!result.IsSuccess && result.Exception != null)
                    {
                        Log.Warn("Full mibwalk failed. Querying fallback result.", result.Exception);

                        var fallbackResult = PollOidTaskMibwalk(poll, printer, modelDescriptor, events, pollTable, vendors, macAddressResolver, printerCredentials);
                        result.Data.AddRange(fallbackResult.Data);
                    }
                }
                else
                {
                    result = PollOidTaskMibwalk(poll, printer, modelDescriptor, events, pollTable, vendors, macAddressResolver, printerCredentials);
                }

                // Times and ids are set together only on this path. If an exception reaches the
                // catch below, LocationId and AccountId keep their defaults.
                DateTime finishDateTime = DateTime.UtcNow;
                result.StartedAt = startDateTime;
                result.FinishedAt = finishDateTime;
                result.LocationId = pollingConfiguration.LocationConfig.Identifier;
                result.AccountId = environmentSettings.AccountId;
            }
            catch (Exception ex)
            {
                result.Exception = ex;
                result.StartedAt = startDateTime;
                result.FinishedAt = DateTime.UtcNow;
            }

            return result;
        }

        private static string ParsePollRoot(string ipConfig, string ipAddress)
        {
            var ipAddresses = ipConfig.Split(CaptureListSeparators);
            foreach (var entry in ipAddresses)
            {
                if (entry.Contains(ipAddress))
                {
                    var match = Regex.Match(entry, $"{ipAddress}@(.*)$");
                    if (match.Success)
                    {
                        return match.Groups[1].Value;
                    }
                }
            }

            return "1.3.6.1";
        }

        private static TransactionalPollResult PollOidTaskMibwalk(Data.CollectedData.IPoll poll, DiscoveredPrinter printer, ModelDescriptor modelDescriptor, EventLog events, PollTable pollTable, Dictionary<string, string> vendors, IMacAddressResolver macAddressResolver, Manager.SnmpCredentials printerCredentials)
        {
            Exception exception = null;
            PrinterPollResult result = null;
            var meterUpdated = false;
            List<ISnmpMessage> data = new List<ISnmpMessage>();
            try
            {
                result = new PrinterPollResult(poll.Id.Value, printer.Id.Value, printer.IpAddress, printer.Community);
                result.MeterTime = DateTime.Now;
                result.SysObjectId = modelDescriptor.SysObjectId.ToStringWithoutLeadingDot();
                result.PrinterKey = modelDescriptor.PrinterKey;
                result.Model = modelDescriptor.ModelName;

                var queryStatistics = new QueryStatistics();

                var queryFactory = new MibRecordingSnmpQueryFactory(queryStatistics);
                var snmpChannelFactory = new MibRecordingSnmpChannelFactory();

                var query = new PollPrinterQuery(queryFactory, events, pollTable, vendors, macAddressResolver, snmpChannelFactory);

                // On this path, Update's return value alone decides IsSuccess.
                meterUpdated = query.Update(result, printerCredentials);

                // Data is taken from both factories after Update, so responses from query and
                // channel requests alike end up in the result.
                data = queryFactory.Result.Concat(snmpChannelFactory.Result).ToList();
            }
            catch (Exception ex)
            {
                // A throw before this point leaves Data as the empty list, while PrinterPollResult
                // keeps whatever fields were already set.
                meterUpdated = false;
                exception = ex;

                Log.Error($"Error updating printer from oid MIB: {ex}", ex);
            }

            return new TransactionalPollResult()
            {
                IsSuccess = meterUpdated,
                PrinterPollResult = result,
                Exception = exception,
                Data = data
            };
        }

        public static TransactionalPollResult PollFullMibwalk(
            Data.CollectedData.IPoll poll,
            DiscoveredPrinter printer,
            ModelDescriptor modelDescriptor,
            EventLog events,
            PollTable pollTable,
            Dictionary<string, string> vendors,
            IMacAddressResolver macAddressResolver,
            ISnmpChannelFactory snmpChannelFactory,
            Manager.SnmpCredentials printerCredentials,
            string root)
        {
            Exception exception = null;
            PrinterPollResult result = null;
            bool meterUpdated;
            List<ISnmpMessage> data = new List<ISnmpMessage>();

            try
            {
                result = new PrinterPollResult(poll.Id.Value, printer.Id.Value, printer.IpAddress, printer.Community);
                result.MeterTime = DateTime.Now;
                result.SysObjectId = modelDescriptor.SysObjectId.ToStringWithoutLeadingDot();
                result.PrinterKey = modelDescriptor.PrinterKey;
                result.Model = modelDescriptor.ModelName;

                var fullMibSnmpQueryFactory = new FullMibSnmpQueryFactory();

                // The same factory instance is later given to PollPrinterQuery, so the meter
                // update goes through the factory that ran the walk.
                fullMibSnmpQueryFactory.Init(printerCredentials, 32000, 900000, root);

                // Perform the query
                var query = fullMibSnmpQueryFactory.Create(printerCredentials, 32000);

                // The exception is read right after Create, before the walk. The cast throws if
                // Create returns another ISnmpQuery type, and that throw lands in the catch below.
                exception = ((FullMibSnmpQuery)query).Exception;

                data = query.QueryList(new ObjectIdentifier(root));

                var pollPrinterQuery = new PollPrinterQuery(fullMibSnmpQueryFactory, events, pollTable, vendors, macAddressResolver, snmpChannelFactory);

                meterUpdated = pollPrinterQuery.Update(result, printerCredentials);

                // A non-null exception from the query overrides a successful Update, so IsSuccess
                // is false and TryPoll runs the fallback.
                if (exception != null)
                {
                    meterUpdated = false;
                }
            }
            catch (Exception ex)
            {
                meterUpdated = false;

                exception = ex;
                Log.Error($"Error updating printer from full MIB: {ex}", ex);
            }

            return new TransactionalPollResult()
            {
                IsSuccess = meterUpdated,
                PrinterPollResult = result,
                Data = data,
                Exception = exception
            };
        }

    }

    public class TransactionalPollResult
    {
        public bool IsSuccess { get; set; }
        public PrinterPollResult PrinterPollResult { get; set; }
        public DateTime StartedAt { get; set; }
        public DateTime FinishedAt { get; set; }
        public List<ISnmpMessage> Data { get; set; }
        public Guid LocationId { get; set; }
        public Guid AccountId { get; set; }
        public Exception Exception { get; set; }

        /// <summary>
        /// Data must be non-null, since Size and Mib read it directly. Each call creates a new Id,
        /// so two calls on the same result give two different reports.
        /// </summary>
        public _valrevel.SnmpReportDto.MibReportDto ToDto()
        {
            // PollId falls back to 0 without a PrinterPollResult, and DataCollectorId takes
            // LocationId. Mib keeps the first response for each OID in order of first appearance,
            // so responses for OIDs A, B, A give A from the first response, then B.
            return new _valrevel.SnmpReportDto.MibReportDto
            {
                Id = Guid.NewGuid(),
                AccountId = this.AccountId,
                IsSuccess = this.IsSuccess,
                IpAddress = this.PrinterPollResult?.IpAddress?.ToString(),
                Community = this.PrinterPollResult?.Community,
                FinishedAt = this.FinishedAt,
                Size = Data.Count,
                Errors = this.Exception?.ToString(),
                StartedAt = this.StartedAt,
                MacAddress = this.PrinterPollResult?.MacAddress?.ToString(),
                MacAddresses = this.PrinterPollResult?.MacAddresses,
                SerialNumber = this.PrinterPollResult?.SerialNumber,
                PollId = this.PrinterPollResult?.PollId ?? 0,
                DataCollectorId = this.LocationId,
                Mib = this.Data.Select(ToMib).GroupBy(x => x.Oid).Select(x => x.First()).ToList(),
                ModelName = this.PrinterPollResult?.Model,
                PrinterKey = this.PrinterPollResult?.PrinterKey,
                SysObjectId = this.PrinterPollResult?.SysObjectId
            };
        }

        /// <summary>
        /// Uses only the first variable of each message, and Type is the numeric SNMP type code.
        /// For an OctetString the raw bytes are also kept in Base64Value so binary content survives
        /// the text form; other types get null.
        /// </summary>
        private _valrevel.SnmpReportDto.VariableDto ToMib(ISnmpMessage message)
        {
            return new _valrevel.SnmpReportDto.VariableDto
            {
                Oid = message.Variables()[0].Id.ToString(),
                Type = (int)message.Variables()[0].Data.TypeCode,
                Value = message.Variables()[0].Data.ToString(),
                Base64Value = message.Variables()[0].Data is OctetString octetString ? Convert.ToBase64String(octetString.GetRaw()) : null
            };
        }
    }

    public class TransactionalPollStatsDto
    {
        public Guid Id { get; set; }
        public string SerialNumber { get; set; }
        public string MacAddress { get; set; }
        public Guid AccountId { get; set; }
        public Guid LocationId { get; set; }
        public DateTime StartedAt { get; set; }
        public DateTime FinishedAt { get; set; }
        public bool IsSuccess { get; set; }
        public string Errors { get; set; }
        public int Size { get; set; }
        public string Data { get; set; }
        public string IpAddress { get; set; }
    }
}
