/*
 * Serializable data contract carrying a company's name and code, built from a Company entity. It
 * has value equality, so two instances holding the same strings compare and hash alike.
 */
using System.Runtime.Serialization;

namespace Server.Data.Dto
{
    using System;

    [DataContract(Namespace = "http://quaroren.dk/agent/v1/", Name = "Company")]
    public class CompanyDto
    {
        [DataMember]
        public virtual string Name { get; set; }

        [DataMember]
        public virtual string Code { get; set; }

        public CompanyDto()
        {
        }

        /// <summary>
        /// company must be non-null; only Name and Code are copied from it.
        /// </summary>
        public CompanyDto(Company company)
        {
            Name = company.Name;
            Code = company.Code;
        }

        protected bool Equals(CompanyDto other)
        {
            // string.Equals is ordinal and treats two nulls as equal.
            return string.Equals(Name, other.Name) && string.Equals(Code, other.Code);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // The exact runtime type must match, so a derived instance never equals a base one.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((CompanyDto)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return ((Name != null ? Name.GetHashCode() : 0) * 397) ^ (Code != null ? Code.GetHashCode() : 0);
            }
        }
    }
}
