namespace Server.Data
{
    using System.Runtime.Serialization;

    /// <summary>
    /// A finished report as raw bytes, the parameter of UploadLocationReport.
    /// </summary>
    [DataContract(Namespace = "http://quaroren.dk/agent/v1/", Name = "ReportData")]
    public class ReportData
    {
        [DataMember]
        public virtual byte[] Data { get; set; }
    }
}
