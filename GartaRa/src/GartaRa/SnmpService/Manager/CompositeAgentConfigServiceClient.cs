/*
 * Routes agent configuration calls: every call goes to the WCF client except report uploads.
 * Uploads go by e-mail when SMTP reporting is enabled and has a server and sender, and over WCF
 * otherwise. The route is chosen on every upload from the settings object held by reference, so
 * later edits to that object change it. The WCF client reads UseSSL through a delegate rather than
 * from a copied value.
 */
using System;
using System.Collections.Generic;
using GartaRa.Data.Remote;
using Server.Data;
using Server.Data.Dto;
using Server.Data.PollTasks;
using _valrevel.SnmpReportDto;

namespace GartaRa.SnmpService.Manager
{
    public class CompositeAgentConfigServiceClient : IAgentConfigService
    {
        private readonly AgentConnectionSettings _connectionSettings;
        private readonly CorrectlyClosingWcfAgentConfigServiceClient _httpAgentConfigServiceClient;
        private readonly SmtpAgentConfigServiceClient _smtpAgentConfigService;

        public CompositeAgentConfigServiceClient(AgentConnectionSettings connectionSettings)
        {
            _connectionSettings = connectionSettings;
            // The delegate reads UseSSL from the shared settings whenever the client asks, not
            // once here.
            _httpAgentConfigServiceClient = new CorrectlyClosingWcfAgentConfigServiceClient(() => connectionSettings.UseSSL);
            _smtpAgentConfigService = new SmtpAgentConfigServiceClient(connectionSettings);
        }

        public LocationDto GetLocationSettings(Guid location)
        {
            return _httpAgentConfigServiceClient.GetLocationSettings(location);
        }

        public void UploadLocationReport(Guid location, ReportData report)
        {
            var service = ResolveAgentConfigServiceForReportUpload();
            service.UploadLocationReport(location, report);
        }
        
        public void UploadLocationDtoReport(Guid location, Report report)
        {
            var service = ResolveAgentConfigServiceForReportUpload();
            service.UploadLocationDtoReport(location, report);
        }

        /// <summary>
        /// Always goes over WCF, whatever the SMTP settings.
        /// </summary>
        [Obsolete]
        public void UploadLocationPrinterModels(IList<PrinterModel> discoveredPrinterModels)
        {
            _httpAgentConfigServiceClient.UploadLocationPrinterModels(discoveredPrinterModels);
        }
        
        public List<PollTaskDefinition> GetReadersFor(string printerKey, string sysObjectId, string agentVersion, Guid? dataCollectorId)
        {
            return _httpAgentConfigServiceClient.GetReadersFor(printerKey, sysObjectId, agentVersion, dataCollectorId);
        }
        
        public Dictionary<string, string> GetVendors()
        {
            return _httpAgentConfigServiceClient.GetVendors();
        }

        public void AutoUpdateStarted(Guid location)
        {
            _httpAgentConfigServiceClient.AutoUpdateStarted(location);
        }

        public void AutoUpdateFinished(Guid location)
        {
            _httpAgentConfigServiceClient.AutoUpdateFinished(location);
        }

        /// <summary>
        /// All three must hold; for example, SMTP enabled with a server but a blank or whitespace
        /// sender sends reports over WCF.
        /// </summary>
        private bool CheckIfSmtpEnabledAndValid()
        {
            return _connectionSettings.EnableSmtpReports &&
                   !string.IsNullOrEmpty(_connectionSettings.Smtp.SmtpServer) &&
                   !string.IsNullOrWhiteSpace(_connectionSettings.Smtp.DefaultSender);
        }

        /// <summary>
        /// Shared by both upload methods so they always pick the same channel.
        /// </summary>
        private IAgentConfigService ResolveAgentConfigServiceForReportUpload()
        {
            return CheckIfSmtpEnabledAndValid() ? _smtpAgentConfigService : _httpAgentConfigServiceClient;
        }
    }
}
