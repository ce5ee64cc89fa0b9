/*
 * WCF service contract: clients call its operations to fetch location settings, poll task
 * definitions and vendors, to upload reports, and to signal when an auto-update starts and
 * finishes. Every member carries OperationContract, so changing a signature changes the wire
 * contract that both sides must agree on.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;

using Server.Data;
using Server.Data.Dto;
using Server.Data.PollTasks;

namespace GartaRa.SnmpService
{
	[ServiceContract]
	public interface IAgentConfigService
	{
		[OperationContract]
		LocationDto GetLocationSettings(Guid location);

		[OperationContract]
		void UploadLocationReport(Guid location, ReportData report);

		/// <summary>
		/// Name and Action are set explicitly, so this SOAP action string stays as written whatever
		/// this interface is called. Clients must send exactly this action.
		/// </summary>
		[OperationContract(Name = "UploadLocationDtoReport", Action = "http://tempuri.org/INewAgentConfigService/UploadLocationDtoReport")]
		void UploadLocationDtoReport(Guid location, _valrevel.SnmpReportDto.Report report);

		[OperationContract]
		[Obsolete]
		void UploadLocationPrinterModels(IList<PrinterModel> discoveredPrinterModels);

		[OperationContract]
		List<PollTaskDefinition> GetReadersFor(string printerKey, string sysObjectId, string agentVersion, Guid? dataCollectorId);

		[OperationContract]
		Dictionary<string, string> GetVendors();

		[OperationContract]
		void AutoUpdateStarted(Guid location);

		[OperationContract]
		void AutoUpdateFinished(Guid location);
    }
}
