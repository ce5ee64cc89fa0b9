/*
 * Typed view over a poll task's fields that lists several OIDs for one meter, plus an optional
 * model filter.
 */
namespace Server.Data.PollTasks.Config
{
    using System;

    public class MeterFromMultiOidConfig : ReaderConfig
    {
        /// <summary>
        /// Oids are stored as one field per OID. The setter needs a non-null array and drops null
        /// or empty entries.
        /// </summary>
        public string[] Oids { get => GetExistingConfigFields(nameof(Oids)); set => OverwriteConfigMultiFields(name: nameof(Oids), values: value); }
        public PrinterMeter Meter
        {
            get => (PrinterMeter)Enum.Parse(typeof(PrinterMeter), GetExisting("PrinterField").Value ?? "PrintTotal");
            set => GetExisting("PrinterField").Value = Enum.GetName(typeof(PrinterMeter), value);
        }
        public string ModelMatcher
        {
            get => Get("ModelFilter")?.Value;
            set
            {
                if (string.IsNullOrWhiteSpace(value))
                {
                    return;
                }
                GetExisting("ModelFilter").Value = value;
            }
        }
    }
}
