using System;

namespace GartaRa.Data.Remote
{
    public class LocationInfo
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public string CompanyName { get; set; }
    }

    public interface IConnectionValidator
    {
        /// <summary>
        /// Returns the location named by settings.LocationId, or throws when it is missing or
        /// unknown upstream.
        /// </summary>
        LocationInfo ValidateConnection(AgentConnectionSettings settings);
    }

    public class LocationIdHasNotBeenSpecified : Exception
    {
        public LocationIdHasNotBeenSpecified()
            : base("No location id has been specified.")
        {
        }
    }

    public class ProvidedLocationIdIsInvalid : Exception
    {
        public ProvidedLocationIdIsInvalid(Uri endpoint, Guid locationId)
            : base($"Location id {locationId} is not known to {endpoint}.")
        {
        }
    }
}
