/*
 * Fetches a location's settings from an HTTP endpoint and converts the JSON into the older
 * LocationDto shape used by the rest of the service. Each call builds its own HttpClient with the
 * configured proxy, blocks on the async requests and disposes the client afterwards. A non-success
 * status is logged with its body, then thrown by EnsureSuccessStatusCode.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using GartaRa.SnmpService.Remote.Poco;
using AspNetCore.Http.Extensions;
using Server.Data;
using Server.Data.Dto;

namespace GartaRa.SnmpService.Remote
{
    public class CloudMibwalkApi : ICloudMibwalkApi
    {
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly string _cloudMibwalkApiEndpoint;
        private readonly IWebProxy _proxy;
        
        public CloudMibwalkApi(string cloudMibwalkApiEndpoint, IWebProxy proxy)
        {
            _cloudMibwalkApiEndpoint = cloudMibwalkApiEndpoint;
            _proxy = proxy;
        }

        /// <summary>
        /// Each call gets its own client and handler; disposing the client disposes the handler
        /// too.
        /// </summary>
        private HttpClient CreateHttpClient()
        {
            var httpClientHandler = new HttpClientHandler
            {
                Proxy = _proxy,
            };
            return new HttpClient(httpClientHandler);
        }
        
        public LocationDto GetLocationSettings(Guid locationId)
        {
            using (var httpClient = CreateHttpClient())
            {
                // No separator is added, so the endpoint must end with a slash for the path to
                // join correctly.
                var uriString = _cloudMibwalkApiEndpoint + $"Settings/?locationId={locationId}";
                // Blocks on the async call; failures surface wrapped in an AggregateException.
                var httpResponseMessage = httpClient.GetAsync(uriString).Result;
                if (httpResponseMessage.IsSuccessStatusCode == false)
                {
                    // The body is read and logged here because the exception thrown next carries
                    // only the status.
                    Log.Warn($"get location settings http error {httpResponseMessage.StatusCode} {httpResponseMessage.Content.ReadAsStringAsync().Result}");
                }
                
                httpResponseMessage.EnsureSuccessStatusCode();
                
                var newLocation = httpResponseMessage.Content.ReadAsJsonAsync<LocationPoco>().Result;
                return MapToLegacyLocation(newLocation);
            }
        }

        /// <summary>
        /// Copies the response into the older DTO shape. Company, Discovery, Polling and Reporting
        /// stay null when absent, and Polling lands in Pooling. Contact and Email are always fresh
        /// empty objects. ApiKey, ResellerCode, SmtpServer and SmtpPort are fixed to null or 0
        /// whatever the response holds.
        /// </summary>
        private LocationDto MapToLegacyLocation(LocationPoco poco)
        {
            // IpFrom and IpTo go through IPAddress.Parse, so one malformed range throws
            // FormatException and fails the whole load. DNS names are copied into a new list, and
            // the SNMPv3 hashes and salts pass through unchanged.
            return new LocationDto
            {
                ThroughputUsage = poco.ThroughputUsage,
                Communities = poco.Communities,
                Company = poco.Company == null ? null : new CompanyDto
                {
                    Code = poco.Company.Code,
                    Name = poco.Company.Name
                },
                Name = poco.Name,
                Contact = new ContactInfo(),
                Discovery = poco.Discovery == null? null : new DiscoverySettingsDto
                {
                    ActiveFrom = poco.Discovery.ActiveFrom,
                    ActiveTo = poco.Discovery.ActiveTo,
                    EnabledFri = poco.Discovery.EnabledFri,
                    EnabledMon = poco.Discovery.EnabledMon,
                    EnabledSat = poco.Discovery.EnabledSat,
                    EnabledSun = poco.Discovery.EnabledSun,
                    EnabledThu = poco.Discovery.EnabledThu,
                    EnabledTue = poco.Discovery.EnabledTue,
                    EnabledWed = poco.Discovery.EnabledWed,
                    PeriodMin = poco.Discovery.PeriodMin,
                    ScannedIps = poco.Discovery.ScannedIps?.Select(x => new IpRangeDto
                    {
                        IpFrom = IPAddress.Parse(x.IpFrom),
                        IpTo = IPAddress.Parse(x.IpTo)
                    }).ToList(),
                    ScannedDnsNames = poco.Discovery.ScannedDnsNames != null ? new System.Collections.Generic.List<string>(poco.Discovery.ScannedDnsNames) : null,
                },
                Email = new EmailSettings(),
                Identifier = poco.Identifier,
                Pooling = poco.Polling == null ? null : new PollingSettings
                {
                    ActiveFrom = poco.Polling.ActiveFrom,
                    ActiveTo = poco.Polling.ActiveTo,
                    EnabledFri = poco.Polling.EnabledFri,
                    EnabledMon = poco.Polling.EnabledMon,
                    EnabledSat = poco.Polling.EnabledSat,
                    EnabledSun = poco.Polling.EnabledSun,
                    EnabledThu = poco.Polling.EnabledThu,
                    EnabledTue = poco.Polling.EnabledTue,
                    EnabledWed = poco.Polling.EnabledWed,
                    PeriodMin = poco.Polling.PeriodMin,
                },
                Reporting = poco.Reporting == null ? null : new ReportingSettings
                {
                    ActiveFrom = poco.Reporting.ActiveFrom,
                    ActiveTo = poco.Reporting.ActiveTo,
                    EnabledFri = poco.Reporting.EnabledFri,
                    EnabledMon = poco.Reporting.EnabledMon,
                    EnabledSat = poco.Reporting.EnabledSat,
                    EnabledSun = poco.Reporting.EnabledSun,
                    EnabledThu = poco.Reporting.EnabledThu,
                    EnabledTue = poco.Reporting.EnabledTue,
                    EnabledWed = poco.Reporting.EnabledWed,
                    PeriodMin = poco.Reporting.PeriodMin,
                },
                ApiKey = null, 
                ContextName = poco.ContextName, 
                EnableSnmp3 = poco.EnableSnmp3, 
                ResellerCode = null, 
                SmtpPort = 0, 
                SmtpServer = null, 
                UsmUsername = poco.UsmUsername, 
                EnableTransactionalPolling = poco.EnableTransactionalPolling, 
                UsmPasswordHash = poco.UsmPasswordHash, 
                UsmPasswordSalt = poco.UsmPasswordSalt, 
                CaptureMibDeviceIps = poco.CaptureMibDeviceIps, 
                UseTransactionalPollingResults = poco.UseTransactionalPollingResults, 
                UsmAuthPasswordHash = poco.UsmAuthPasswordHash, 
                UsmAuthPasswordSalt = poco.UsmAuthPasswordSalt, 
                UsmPrivPasswordHash = poco.UsmPrivPasswordHash, 
                UsmPrivPasswordSalt = poco.UsmPrivPasswordSalt,
                SensitiveDataFilter = poco.SensitiveDataFilter,
            };
        }
    }
}
