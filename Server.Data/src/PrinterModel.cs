namespace Server.Data
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Element type of the obsolete UploadLocationPrinterModels operation, which the agent never
    /// calls. No members are used.
    /// </summary>
    [DataContract(Namespace = "http://quaroren.dk/agent/v1/", Name = "PrinterModel")]
    public class PrinterModel
    {
    }
}
