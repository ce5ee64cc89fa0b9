/*
 * Serializable definition of one poll task: a type, optional vendor and parent ids, and a flat
 * list of named string config fields. GetConfig wraps the definition in a typed ReaderConfig
 * subclass that edits those fields in place. ToString reads the same fields by name to print a
 * short summary for each task type.
 */
namespace Server.Data.PollTasks
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;

    using Server.Data.PollTasks.Config;

    [DataContract(Namespace = "http://quaroren.dk/agent/v1/", Name = "PollTaskDefinition")]
    public class PollTaskDefinition
    {
        /// <summary>
        /// Not a DataMember, so Id is not carried in the serialized contract.
        /// </summary>
        public virtual long Id { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public virtual string Title { get; set; }

        [DataMember]
        public virtual PollTaskType Type { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public virtual int? VendorId { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public virtual int? ParentId { get; set; }

        [DataMember]
        public virtual IList<ConfigField> ConfigFields { get; set; }


        public virtual T GetConfig<T>()
            where T : ReaderConfig, new()
        {
            // The view holds this definition, so changes made through it land directly in
            // ConfigFields.
            return new T { PollTask = this };
        }

        public PollTaskDefinition()
            : this(0)
        {
        }

        public PollTaskDefinition(long id)
        {
            Id = id;
            // Starts with an empty list, so the config views can add fields at once.
            ConfigFields = new List<ConfigField>();
        }

        private string GetStringValue(string fieldName)
        {
            // SingleOrDefault returns null when no field matches and throws
            // InvalidOperationException when more than one does.
            return ConfigFields.Where(x => x.Name == fieldName).Select(x => x.Value).SingleOrDefault();
        }
        private string[] GetStringValues(string fieldName)
        {
            return ConfigFields.Where(x => x.Name == fieldName).Select(x => x.Value).ToArray();
        }

        public override string ToString()
        {
            var meter = GetStringValue("PrinterField");
            var oid = GetStringValue(nameof(MeterFromOidConfig.Oid));
            var oids = GetStringValues(nameof(MeterFromMultiOidConfig.Oids));
            // Example: MeterFromOid with PrinterField PrintTotal, Oid 1.2.3 and IncludeInTotals
            // True prints MeterFromOid[PrintTotal = OID(1.2.3)inc].
            var includeInTotals = GetStringValue(nameof(MeterFromOidConfig.IncludeInTotals)) == bool.TrueString;
            var forceValue = GetStringValue(nameof(ForceValueConfig.ForceValue));
            var modifyArgumentValue = GetStringValue(nameof(ModifyValueConfig.ModifyArgumentValue));

            switch (Type)
            {
                case PollTaskType.ForceValue:
                    return $"{Type}[{meter} = {forceValue}]";
                case PollTaskType.ModifyValue:
                    return $"{Type}[{meter} / {modifyArgumentValue}]";
                case PollTaskType.MeterFromOid:
                    return $"{Type}[{meter} = OID({oid}){(includeInTotals ? "inc" : string.Empty)}]";
                case PollTaskType.IgnoreMeter:
                    return $"{Type}[{meter} ignoreOID({oid})]";
                case PollTaskType.IgnoreMeterV2:
                    return $"{Type}[{meter} ignoreV2]";
                case PollTaskType.MeterFromMultiOidSum:
                    return $"{Type}[{meter} = OID's({string.Join(";", oids)})]";
                case PollTaskType.FetchOidTree:
                    return $"{Type}[{meter} = OID({oid})]";
                default:
                    // Dummy, and any type without its own case, prints just the type name.
                    return $"{Type}";
            }
        }
    }
}
