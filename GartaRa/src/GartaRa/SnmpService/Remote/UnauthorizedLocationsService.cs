/*
 * Checks connection settings before they are used. It requires a location id and fetches that
 * location over WCF with the process-wide default proxy switched to the one in the settings. It
 * returns the location's id, name and company name.
 */
using System;
using System.Net;
using System.ServiceModel;
using GartaRa.Data;
using GartaRa.Data.Remote;
using GartaRa.SnmpService.Manager;
using Server.Data.Dto;


namespace GartaRa.SnmpService.Remote
{
    public class UnauthorizedLocationsService : IConnectionValidator
    {
        public LocationInfo ValidateConnection(AgentConnectionSettings settings)
        {
            // Thrown before any network call.
            if (!settings.LocationId.HasValue)
            {
                throw new LocationIdHasNotBeenSpecified();
            }

            // Saved so the finally block can restore it. The swap is process-wide, so other
            // requests made in the meantime also use the new proxy.
            var originalWebProxy = WebRequest.DefaultWebProxy;
            
            var client = new CorrectlyClosingWcfAgentConfigServiceClient(() => settings.UseSSL);
            try
            {
                var endpoint = client.GetEndpointAddress();
#pragma warning disable SYSLIB0014
                WebRequest.DefaultWebProxy = settings.Proxy.CreateDefaultProxySettings();
#pragma warning restore SYSLIB0014
                var location = client.GetLocationSettings(settings.LocationId.Value);

                // A null result is reported with the endpoint URI read before the call.
                if (location == null)
                {
                    throw new ProvidedLocationIdIsInvalid(endpoint.Uri, settings.LocationId.Value);
                }

                return new LocationInfo
                {
                    Id = location.Identifier,
                    Name = location.Name,
                    CompanyName = location.Company.Name,
                };
            }
            finally
            {
#pragma warning disable SYSLIB0014
                WebRequest.DefaultWebProxy = originalWebProxy;
#pragma warning restore SYSLIB0014
            }
        }
    }
}
