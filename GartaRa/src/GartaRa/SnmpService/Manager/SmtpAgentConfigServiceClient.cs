using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Net.Mime;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;
using GartaRa.Data.Remote;
using QuaroRen.Configuration;
using log4net;
using _valrevel;
using _valrevel.SnmpReportDto;
using Server.Data;
using Server.Data.Dto;
using Server.Data.PollTasks;

namespace GartaRa.SnmpService.Manager
{
    /// <summary>
    /// Email-only implementation: only the two report uploads are supported, and every other member
    /// throws NotSupportedException.
    /// </summary>
    public class SmtpAgentConfigServiceClient : IAgentConfigService
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly AgentConnectionSettings _connectionSettings;

        public SmtpAgentConfigServiceClient(AgentConnectionSettings connectionSettings)
        {
            _connectionSettings = connectionSettings;
        }

        public LocationDto GetLocationSettings(Guid location)
        {
            throw new NotSupportedException();
        }

        public void UploadLocationReport(Guid location, ReportData report)
        {
            // The bytes are attached unchanged, and the file name uses the local send time rather
            // than a time taken from the report.
            SendReportEmail(new MemoryStream(report.Data), DateTime.Now);
        }

        public void UploadLocationDtoReport(Guid location, Report report)
        {
            var serializer = new DataContractSerializer(report.GetType());
            using var outputStream = new MemoryStream();
            using (var xmlStream = new MemoryStream())
            using (var writer = XmlDictionaryWriter.CreateTextWriter(xmlStream, Encoding.UTF8))
            {
                writer.WriteStartDocument();
                serializer.WriteObject(writer, report);
                writer.Flush();

                // Rewind so the copy starts at the XML declaration; otherwise nothing would be
                // compressed.
                xmlStream.Position = 0;
                // leaveOpen keeps outputStream usable after this stream is disposed at the end of
                // the block, and that disposal writes the gzip trailer; sending earlier would
                // attach an incomplete archive.
                using var compressionStream = new GZipStream(outputStream, CompressionMode.Compress, true);
                xmlStream.CopyTo(compressionStream);
            }

            // Rewind so the attachment is read from the first compressed byte.
            outputStream.Position = 0;
            SendReportEmail(outputStream, report.ReportEndTime);
        }

        public void UploadLocationPrinterModels(IList<PrinterModel> discoveredPrinterModels)
        {
            throw new NotSupportedException();
        }

        public List<PollTaskDefinition> GetReadersFor(string printerKey, string sysObjectId, string agentVersion, Guid? dataCollectorId)
        {
            throw new NotSupportedException();
        }

        public Dictionary<string, string> GetVendors()
        {
            throw new NotSupportedException();
        }

        public void AutoUpdateStarted(Guid location)
        {
            throw new NotSupportedException();
        }

        public void AutoUpdateFinished(Guid location)
        {
            throw new NotSupportedException();
        }

        private void SendReportEmail(Stream reportStream, DateTime reportDateTime)
        {
            var recipient = _connectionSettings.EmailReportsReceiver;
            var sender = _connectionSettings.Smtp.DefaultSender;
            var appName = ApplicationConfiguration.AppSettings["AppName"].Value;

            Log.Info($"Sending SMTP report from {sender} to {recipient}");
            var message = new MailMessage(sender, recipient)
            {
                Subject = _connectionSettings.LocationId + " (" + appName + ")",
                Body = _connectionSettings.LocationId + " (" + appName + ")",
                IsBodyHtml = false
            };

            var reportAttachment = new Attachment(reportStream, new ContentType("application/octet-stream"));
            // Location ID, a space, then the time as yyyy-MM-dd HH:mm:ss; the colons are ASCII and
            // pass through ToASCII unchanged.
            var name = $"{_connectionSettings.LocationId} {reportDateTime:yyyy-MM-dd HH:mm:ss}";
            reportAttachment.ContentDisposition.FileName = name.ToASCII("_");
            reportAttachment.ContentDisposition.DispositionType = DispositionTypeNames.Attachment;
            message.Attachments.Add(reportAttachment);

            using (var smtpClient = GetSmtpClient(_connectionSettings.Smtp))
            {
                smtpClient.Send(message);
            }

            Log.Info("Email sent");
        }

        private SmtpClient GetSmtpClient(AgentSmtpSettings smtpConnectionSettings)
        {
            var smtpClient = new SmtpClient
            {
                Host = smtpConnectionSettings.SmtpServer,
                Port = smtpConnectionSettings.SmtpPort,
                EnableSsl = smtpConnectionSettings.UseSsl
            };
            // Without a user name no credentials are set and the server is contacted without
            // authentication.
            if (!string.IsNullOrEmpty(smtpConnectionSettings.User))
            {
                // Split at the first backslash only: "CORP\jo" gives domain "CORP" and user "jo";
                // "a\b\c" gives "a" and "b\c"; "jo" gives an empty domain.
                var splitUser = smtpConnectionSettings.User.Split(new[] { '\\' }, 2);
                var domain = splitUser.Length > 1 ? splitUser.First() : string.Empty;
                var userName = splitUser.Last();
                smtpClient.Credentials = new NetworkCredential(userName, smtpConnectionSettings.Password, domain);
            }

            return smtpClient;
        }
    }
}
