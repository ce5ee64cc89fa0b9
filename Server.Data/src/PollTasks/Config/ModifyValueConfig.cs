/*
 * Typed view over a poll task's fields holding an argument used to modify a meter's value.
 */
namespace Server.Data.PollTasks.Config
{
    using System;

    public class ModifyValueConfig : ReaderConfig
    {
        public string ModifyArgumentValue
        {
            get => GetExisting(nameof(ModifyArgumentValue)).Value;
            set => GetExisting(nameof(ModifyArgumentValue)).Value = value;
        }
        public PrinterMeter Meter
        {
            get => (PrinterMeter)Enum.Parse(typeof(PrinterMeter), GetExisting("PrinterField").Value ?? "PrintTotal");
            // Enum.GetName returns null for an undefined value, and a null value later reads back
            // as PrintTotal.
            set => GetExisting("PrinterField").Value = Enum.GetName(typeof(PrinterMeter), value);
        }
    }
}
