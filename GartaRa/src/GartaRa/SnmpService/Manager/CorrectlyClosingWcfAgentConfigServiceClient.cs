/*
 * Wraps the remote agent configuration service behind IAgentConfigService by building a new WCF
 * client for every single call. Each public operation passes a lambda to UseServiceClient, which
 * gets a client from GetConnection, runs the lambda, and then closes the client or aborts it on
 * failure. GetConnection combines the binding from CreateBinding with the address from
 * GetEndpointAddress. Both read the SSL delegate again on each call, so HTTP versus HTTPS follows
 * whatever the delegate returns at that moment.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.ServiceModel;
using _valrevel.SnmpReportDto;
using GartaRa.AutoUpdater;
using GartaRa.Data.Remote;
using GartaRa.SnmpService.Remote;
using log4net;
using Server.Data;
using Server.Data.Dto;
using Server.Data.PollTasks;

namespace GartaRa.SnmpService.Manager
{
    public class CorrectlyClosingWcfAgentConfigServiceClient : IAgentConfigService
    {
        /// <summary>
        /// Read on every binding and endpoint build rather than once in the constructor, so a later
        /// change in the returned value applies from the next call.
        /// </summary>
        private readonly Func<bool> _useSsl;

        public CorrectlyClosingWcfAgentConfigServiceClient(Func<bool> useSsl)
        {
            _useSsl = useSsl;
        }

        public EndpointAddress GetEndpointAddress()
        {
            // The same delegate picks the URI here and the security mode in CreateBinding;
            // SystemSettings decides which URI each value yields.
            return new EndpointAddress(SystemSettings.GetConfigServiceUri(_useSsl()));
        }

        protected BasicHttpBinding CreateBinding()
        {
            var binding = new BasicHttpBinding();

            if (_useSsl())
            {
                Log.Info("Using secure HTTPS connection");
                
                // Transport security with no client or proxy credentials, so HTTPS only encrypts
                // the channel and the client presents no identity.
                binding.Security.Mode = BasicHttpSecurityMode.Transport;
                binding.Security.Transport = new HttpTransportSecurity
                {
                    ClientCredentialType = HttpClientCredentialType.None,
                    ProxyCredentialType = HttpProxyCredentialType.None
                };
            }
            else
            {
                Log.Info("Using unsecure HTTP connection");
                
                binding.Security.Mode = BasicHttpSecurityMode.None;
            }
            
            // this is key!! 
            binding.UseDefaultWebProxy = true;
            
            // Quotas are raised to int.MaxValue (2,147,483,647) so large replies are not rejected
            // by the default reader limits, while MaxDepth 32 still caps element nesting.
            binding.ReaderQuotas.MaxDepth = 32;
            binding.ReaderQuotas.MaxStringContentLength = int.MaxValue;
            binding.ReaderQuotas.MaxArrayLength = int.MaxValue;
            binding.ReaderQuotas.MaxBytesPerRead = int.MaxValue;
            binding.ReaderQuotas.MaxNameTableCharCount = int.MaxValue;
            binding.MaxReceivedMessageSize = int.MaxValue;

            // In the default buffered transfer mode WCF requires MaxBufferSize to equal
            // MaxReceivedMessageSize, so both are set to the same value.
            binding.MaxBufferSize = int.MaxValue;
            binding.MaxBufferPoolSize = int.MaxValue;

            // SendTimeout bounds a whole request-reply operation, so one call may take up to five
            // minutes, while opening the channel gets one minute.
            binding.SendTimeout = TimeSpan.FromMinutes(5);
            binding.OpenTimeout = TimeSpan.FromMinutes(1);
            binding.ReceiveTimeout = TimeSpan.FromMinutes(1);

            return binding;
        }

        /// <summary>
        /// Returns an unopened client; an error while building the binding or endpoint is logged
        /// and rethrown, reaching UseServiceClient while its client is still null.
        /// </summary>
        private AgentConfigServiceClient GetConnection()
        {
            try
            {
                var binding = CreateBinding();
                var endpointAddress = GetEndpointAddress();

                return new AgentConfigServiceClient(binding, endpointAddress);
            }
            catch (Exception e)
            {
                Log.Error("Error connecting to valrevel web service", e);
                throw;
            }
        }

        public LocationDto GetLocationSettings(Guid location)
        {
            return UseServiceClient(client => client.GetLocationSettings(location));
        }

        public void UploadLocationDtoReport(Guid location, Report report)
        {
            UseServiceClient(c => c.UploadLocationDtoReport(location, report));
        }

        [Obsolete]
        public void UploadLocationPrinterModels(IList<PrinterModel> discoveredPrinterModels)
        {
            // A block lambda with no return value binds to the Action overload below.
            UseServiceClient(c =>
            {
                c.UploadLocationPrinterModels(discoveredPrinterModels);
            });
        }

        public List<PollTaskDefinition> GetReadersFor(string printerKey, string sysObjectId, string agentVersion, Guid? dataCollectorId)
        {
            return UseServiceClient(c => c.GetReadersFor(printerKey, sysObjectId, agentVersion, dataCollectorId));
        }

        public Dictionary<string, string> GetVendors()
        {
            return UseServiceClient(c => c.GetVendors());
        }

        public void AutoUpdateStarted(Guid location)
        {
            UseServiceClient(c =>
            {
                c.AutoUpdateStarted(location);
            });
        }

        public void AutoUpdateFinished(Guid location)
        {
            UseServiceClient(c =>
            {
                c.AutoUpdateFinished(location);
            });
        }

        /// <summary>
        /// Runs one call on a fresh client, closed after a successful call. EndpointNotFoundException
        /// aborts the client and becomes CannotConnectToTheServerException, carrying the endpoint
        /// address once a client exists; any other exception aborts the client and is rethrown
        /// unchanged.
        /// </summary>
        private TResult UseServiceClient<TResult>(Func<IAgentConfigService, TResult> action)
        {
            AgentConfigServiceClient client = null;

            try
            {
                client = GetConnection();
                var result = action(client);
                client.Close();
                return result;
            }
            catch (EndpointNotFoundException e)
            {
                // A null client means the failure came before any client existed, so there is no
                // address to add to the message.
                if (client == null)
                {
                    throw new CannotConnectToTheServerException(e);
                }
                
                // Abort rather than Close, because closing a faulted channel would itself throw
                // and hide the original error.
                client.Abort();
                throw new CannotConnectToTheServerException($"Cannot connect to {client.Endpoint.Address}", e);

            }
            catch (Exception)
            {
                if (client != null)
                {
                    client.Abort();
                }
                
                throw;
            }
        }

        private void UseServiceClient(Action<IAgentConfigService> action)
        {
            // Adapts void operations to the generic overload by returning a dummy null, so both
            // kinds of call share one close and abort path.
            UseServiceClient<object>(client =>
            {
                action(client);
                return null;
            });
        }

        public void UploadLocationReport(Guid location, ReportData report)
        {
            UseServiceClient(client => client.UploadLocationReport(location, report));
        }

        /// <summary>
        /// The logger is named after the declaring type, which is resolved by reflection when the
        /// class is initialised.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
