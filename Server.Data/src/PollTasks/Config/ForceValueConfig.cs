/*
 * Typed view over a poll task's fields for forcing a meter to a fixed string value.
 */
namespace Server.Data.PollTasks.Config
{
    using System;

    public class ForceValueConfig : ReaderConfig
    {
        public string ForceValue { get =>  GetExisting(nameof(ForceValue)).Value; set => GetExisting(nameof(ForceValue)).Value = value; }
        public PrinterMeter Meter
        {
            // If PrinterField is absent, reading adds it with a null value, and a null value
            // parses as PrintTotal.
            get => (PrinterMeter)Enum.Parse(typeof(PrinterMeter), GetExisting("PrinterField").Value ?? "PrintTotal");
            set => GetExisting("PrinterField").Value = Enum.GetName(typeof(PrinterMeter), value);
        }
    }
}
