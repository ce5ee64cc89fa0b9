// Part of the agent server stand-in (see Program.cs): the SOAP 1.1 agent config service
// (/AgentConfigService.svc) for the agent's WCF client (BasicHttpBinding, contract
// GartaRa.SnmpService.IAgentConfigService). No WCF server package is at hand, so the envelopes are
// read and written here; parameters and results go through DataContractSerializer the way WCF's
// wrapped document/literal style does: request <Op xmlns="http://tempuri.org/"><param>...,
// response <OpResponse xmlns="http://tempuri.org/"><OpResult>...</OpResult></OpResponse>.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using Microsoft.AspNetCore.Http;
using Server.Data;
using Server.Data.Dto;
using Server.Data.PollTasks;

namespace AgentServer
{
    /// <summary>
    /// Answers the agent's SOAP 1.1 calls: Handle parses the envelope, Invoke picks the operation
    /// from the body's first element and either serves data from DataStore or records an upload in
    /// ReceivedStore, with Param reading parameters, and Response, Fault and Envelope write the
    /// reply text.
    /// </summary>
    public class AgentConfigService
    {
        private const string SoapNs = "http://schemas.xmlsoap.org/soap/envelope/";
        private const string ContractNs = "http://tempuri.org/";

        private readonly DataStore _data;
        private readonly ReceivedStore _received;

        public AgentConfigService(DataStore data, ReceivedStore received)
        {
            _data = data;
            _received = received;
        }

        public async Task Handle(HttpContext context)
        {
            // The agent's serializer writes control characters of MIB values (OctetStrings as text,
            // e.g. a MAC address) as character references such as &#x0;, which a checking reader refuses.
            using var reader = XmlReader.Create(context.Request.Body, new XmlReaderSettings { Async = true, CheckCharacters = false });
            var request = await XDocument.LoadAsync(reader, LoadOptions.None, context.RequestAborted);
            // The wrapper element names the operation (SOAPAction says the same; for
            // UploadLocationDtoReport it is http://tempuri.org/INewAgentConfigService/UploadLocationDtoReport).
            var call = request.Root?.Element(XName.Get("Body", SoapNs))?.Elements().FirstOrDefault();
            string response;
            try
            {
                // The operation comes from the name of the body element, and the SOAPAction header
                // is ignored, unlike WCF, which dispatches on the action.
                if (call == null || call.Name.NamespaceName != ContractNs)
                    throw new InvalidOperationException("No operation element in the SOAP body");
                response = Invoke(call.Name.LocalName, call);
                context.Response.StatusCode = StatusCodes.Status200OK;
            }
            catch (Exception e)
            {
                _received.Log($"SOAP {call?.Name.LocalName} failed: {e.GetType().Name}: {e.Message}");
                // The fault carries the exception's own message under faultcode s:Server, whereas
                // a WCF service by default sends a generic internal-error fault unless exception
                // details are turned on.
                response = Fault(e.Message);
                context.Response.StatusCode = StatusCodes.Status500InternalServerError;
            }
            context.Response.ContentType = "text/xml; charset=utf-8";
            await context.Response.WriteAsync(response, Encoding.UTF8);
        }

        private string Invoke(string operation, XElement call)
        {
            switch (operation)
            {
                case "GetLocationSettings":
                {
                    var location = Param<Guid>(call, "location");
                    var dto = _data.FindLocationDto(location);
                    _received.Log($"GetLocationSettings({location}) -> {(dto == null ? "null" : dto.Name)}");
                    return Response(operation, dto);
                }
                case "GetReadersFor":
                {
                    var printerKey = Param<string>(call, "printerKey");
                    var sysObjectId = Param<string>(call, "sysObjectId");
                    var agentVersion = Param<string>(call, "agentVersion");
                    var dataCollectorId = Param<Guid?>(call, "dataCollectorId");
                    var readers = _data.GetReadersFor(printerKey, sysObjectId);
                    _received.Log($"GetReadersFor({printerKey}, {sysObjectId}, {agentVersion}, {dataCollectorId}) -> {readers.Count} tasks");
                    return Response(operation, readers);
                }
                case "GetVendors":
                    return Response(operation, _data.GetVendors());
                case "UploadLocationDtoReport":
                {
                    var location = Param<Guid>(call, "location");
                    // Deserialising checks that the report matches the DataContract; the file keeps the XML as sent.
                    var report = Param<_valrevel.SnmpReportDto.Report>(call, "report");
                    _received.Save("dto-report", location.ToString(), "xml", Text(Element(call, "report")));
                    return Response(operation);
                }
                case "UploadLocationReport":
                {
                    var location = Param<Guid>(call, "location");
                    var report = Param<ReportData>(call, "report");
                    _received.Save("report-data", location.ToString(), "xml", Text(Element(call, "report")));
                    return Response(operation);
                }
                case "UploadLocationPrinterModels":
                    _received.Log("UploadLocationPrinterModels");
                    return Response(operation);
                case "AutoUpdateStarted":
                case "AutoUpdateFinished":
                    _received.Log($"{operation}({Param<Guid>(call, "location")})");
                    return Response(operation);
                default:
                    throw new InvalidOperationException($"Unknown operation {operation}");
            }
        }

        private static XElement Element(XElement call, string name)
        {
            return call.Element(XName.Get(name, ContractNs));
        }

        /// <summary>
        /// The element as indented XML; control characters are written back as character references.
        /// </summary>
        private static string Text(XElement element)
        {
            var output = new StringBuilder();
            using (var writer = XmlWriter.Create(output, new XmlWriterSettings { OmitXmlDeclaration = true, Indent = true, CheckCharacters = false }))
            {
                element.WriteTo(writer);
            }
            return output.ToString();
        }

        private static T Param<T>(XElement call, string name)
        {
            var element = Element(call, name);
            if (element == null)
                return default;
            using var reader = element.CreateReader();
            return (T)new DataContractSerializer(typeof(T), name, ContractNs).ReadObject(reader);
        }

        private static string Response(string operation)
        {
            return Envelope(writer => writer.WriteElementString(operation + "Response", ContractNs, null));
        }

        private static string Response<T>(string operation, T result)
        {
            return Envelope(writer =>
            {
                writer.WriteStartElement(operation + "Response", ContractNs);
                new DataContractSerializer(typeof(T), operation + "Result", ContractNs).WriteObject(writer, result);
                writer.WriteEndElement();
            });
        }

        private static string Fault(string message)
        {
            return Envelope(writer =>
            {
                writer.WriteStartElement("s", "Fault", SoapNs);
                writer.WriteElementString("faultcode", "s:Server");
                writer.WriteElementString("faultstring", message);
                writer.WriteEndElement();
            });
        }

        private static string Envelope(Action<XmlWriter> body)
        {
            var output = new StringBuilder();
            using (var writer = XmlWriter.Create(output, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                writer.WriteStartElement("s", "Envelope", SoapNs);
                writer.WriteStartElement("s", "Body", SoapNs);
                body(writer);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            return output.ToString();
        }
    }
}
