/*
 * Typed view over a poll task's fields for reading one meter from an OID. It also holds a fallback
 * OID, an optional model filter and a flag for including the meter in totals.
 */
namespace Server.Data.PollTasks.Config
{
    using System;

    public class MeterFromOidConfig : ReaderConfig
    {
        public string Oid { get => GetExisting(nameof(Oid)).Value; set => GetExisting(nameof(Oid)).Value = value; }
        public string FallbackOid { get => GetExisting(nameof(FallbackOid)).Value; set => GetExisting(nameof(FallbackOid)).Value = value; }

        public PrinterMeter Meter
        {
            // An unknown name makes Enum.Parse throw ArgumentException. A missing field is created
            // on read and defaults to PrintTotal.
            get => (PrinterMeter)Enum.Parse(typeof(PrinterMeter), GetExisting("PrinterField").Value ?? "PrintTotal");
            set => GetExisting("PrinterField").Value = Enum.GetName(typeof(PrinterMeter), value);
        }

        public string ModelMatcher
        {
            get =>  Get("ModelFilter")?.Value;
            set
            {
                if (string.IsNullOrWhiteSpace(value))
                {
                    return;
                }
                GetExisting("ModelFilter").Value = value;
            }
        }
        public bool IncludeInTotals 
        { 
            get { 
                // Only the exact text True counts; a missing field reads as false and is not
                // created.
                var includeField = Get(nameof(IncludeInTotals)); 
                return  includeField != null && includeField.Value == bool.TrueString; 
            } set => GetExisting(nameof(IncludeInTotals)).Value = value ? bool.TrueString : bool.FalseString; }
    }
}
