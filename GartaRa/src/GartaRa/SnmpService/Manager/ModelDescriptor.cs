using System.Linq;
using _valrevel.ModelsDirectory.Api.Client.Models;
using Lextm.SharpSnmpLib;

namespace GartaRa.SnmpService.Manager
{
    /// <summary>
    /// Describes a device model with SNMP metadata, including manufacturer,
    /// system object ID, and descriptive information.
    /// </summary>
    public class ModelDescriptor
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ModelDescriptor"/> class.
        /// </summary>
        /// <param name="manufacturerId">The manufacturer identifier.</param>
        /// <param name="printerKey">The printer key or model key.</param>
        /// <param name="sysObjectId">The SNMP system object ID.</param>
        /// <param name="sysDescription">The system description.</param>
        /// <param name="modelName">The marketing model name.</param>
        public ModelDescriptor(int? manufacturerId, string printerKey, ObjectIdentifier sysObjectId, string sysDescription, string modelName)
        {
            ManufacturerId = manufacturerId;
            PrinterKey = printerKey;
            SysObjectId = sysObjectId;
            SysDescription = sysDescription;
            ModelName = modelName;
        }

        /// <summary>
        /// Gets the manufacturer identifier.
        /// </summary>
        public int? ManufacturerId { get; }

        /// <summary>
        /// Gets the printer key.
        /// </summary>
        public string PrinterKey { get; }

        /// <summary>
        /// Gets the SNMP system object ID.
        /// </summary>
        public ObjectIdentifier SysObjectId { get; }

        /// <summary>
        /// Gets the system description.
        /// </summary>
        public string SysDescription { get; }

        /// <summary>
        /// Gets the model name.
        /// </summary>
        public string ModelName { get; }

        /// <summary>
        /// Gets a value indicating whether the <see cref="SysObjectId"/> is valid 
        /// according to SNMP standards (starts with 1.3.6.1).
        /// </summary>
        public bool SysObjectIdIsValid =>
            SysObjectId != null && SysObjectId.ToNumerical().Take(4).SequenceEqual(new uint[] { 1, 3, 6, 1 });

        /// <summary>
        /// Determines whether the specified object is equal to the current instance.
        /// </summary>
        /// <param name="other">The object to compare with the current instance.</param>
        /// <returns><c>true</c> if equal; otherwise <c>false</c>.</returns>
        protected bool Equals(ModelDescriptor other)
        {
            // Equality uses only ManufacturerId and PrinterKey. Descriptors that differ only in
            // OID, description or name are equal and collapse in sets and dictionary keys.
            // PrinterKey comparison is ordinal and case-sensitive.
            return ManufacturerId == other.ManufacturerId && string.Equals(PrinterKey, other.PrinterKey);
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The exact type must match, so a derived instance never equals a base one; this keeps
            // Equals symmetric.
            if (obj.GetType() != this.GetType()) return false;
            return Equals((ModelDescriptor)obj);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            unchecked
            {
                // The hash mixes the same two fields as Equals, so equal descriptors always hash
                // alike. unchecked lets the multiply by 397 wrap instead of throwing under checked
                // arithmetic, and a null ManufacturerId hashes as 0.
                return (ManufacturerId.GetHashCode() * 397) ^ (PrinterKey != null ? PrinterKey.GetHashCode() : 0);
            }
        }

        /// <inheritdoc />
        public override string ToString()
        {
            // This evaluates SysObjectIdIsValid, so formatting a descriptor walks the OID each
            // time.
            return $"{nameof(ManufacturerId)}: {ManufacturerId}, {nameof(PrinterKey)}: {PrinterKey}, {nameof(SysObjectId)}: {SysObjectId}, {nameof(SysObjectIdIsValid)}: {SysObjectIdIsValid}, {nameof(SysDescription)}: {SysDescription}, {nameof(ModelName)}: {ModelName}";
        }
    }

    public static class ModelDescriptorExtensions
    {
        /// <summary>
        /// ManufacturerId and SysObjectId are not carried into the request.
        /// </summary>
        public static OidModelSaveRequest ToSaveRequest(this ModelDescriptor descriptor)
        {
            return new OidModelSaveRequest
            {
                ModelName = descriptor.ModelName,
                FullModelKey = descriptor.PrinterKey,
                SysDescription = descriptor.SysDescription
            };
        }
    }
}
