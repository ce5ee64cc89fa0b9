/*
 * Client proxy for the remote agent configuration service, built on WCF's ClientBase. Each method
 * passes its arguments unchanged to the channel the base class creates and returns the reply. It
 * does no local checks, caching or retries, so faults and communication errors from the channel
 * reach the caller.
 */
namespace GartaRa.SnmpService.Remote
{
    /// <summary>
    /// The debugger steps over these one-line forwarders instead of stopping in them.
    /// </summary>
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    public class AgentConfigServiceClient : System.ServiceModel.ClientBase<IAgentConfigService>, IAgentConfigService
    {
    
        /// <summary>
        /// Uses the endpoint from configuration. The overload below sets the binding and address
        /// directly.
        /// </summary>
        public AgentConfigServiceClient()
        {
        }
    
        public AgentConfigServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress)
        {
        }
    
        public Server.Data.Dto.LocationDto GetLocationSettings(System.Guid location)
        {
            return base.Channel.GetLocationSettings(location);
        }
    
        /// <summary>
        /// A null data collector id is passed to the service as null.
        /// </summary>
        public System.Collections.Generic.List<Server.Data.PollTasks.PollTaskDefinition> GetReadersFor(string printerKey, string sysObjectId, string agentVersion, System.Nullable<System.Guid> dataCollectorId)
        {
            return base.Channel.GetReadersFor(printerKey, sysObjectId, agentVersion, dataCollectorId);
        }
    
        public System.Collections.Generic.Dictionary<string, string> GetVendors()
        {
            return base.Channel.GetVendors();
        }
    
        public void UploadLocationReport(System.Guid location, Server.Data.ReportData report)
        {
            base.Channel.UploadLocationReport(location, report);
        }

        /// <summary>
        /// Sends the report in its DTO form. UploadLocationReport above sends the ReportData form
        /// for a location id.
        /// </summary>
        public void UploadLocationDtoReport(System.Guid location, _valrevel.SnmpReportDto.Report report)
        {
            base.Channel.UploadLocationDtoReport(location, report);
        }

        [System.Obsolete()]
        public void UploadLocationPrinterModels(System.Collections.Generic.IList<Server.Data.PrinterModel> discoveredPrinterModels)
        {
            base.Channel.UploadLocationPrinterModels(discoveredPrinterModels);
        }
    
        /// <summary>
        /// Start and finish are separate calls. This client neither pairs them nor tracks whether a
        /// start was sent.
        /// </summary>
        public void AutoUpdateStarted(System.Guid location)
        {
            base.Channel.AutoUpdateStarted(location);
        }
    
        public void AutoUpdateFinished(System.Guid location)
        {
            base.Channel.AutoUpdateFinished(location);
        }
    }
}
