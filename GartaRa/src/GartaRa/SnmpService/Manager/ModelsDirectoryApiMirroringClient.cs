/*
 * Wraps two directory API clients so that each call goes to the first one and is repeated once on
 * the second when the first throws HttpRequestException. Both clients come from factories that are
 * invoked on every call. Exceptions of other types, and any failure of the second client, reach
 * the caller unchanged.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using _valrevel.ModelsDirectory.Api.Client;
using _valrevel.ModelsDirectory.Api.Client.Models;
using QuaroRen.Monads;

namespace GartaRa.SnmpService.Manager
{
    public class ModelsDirectoryApiMirroringClient : IModelsDirectoryApi
    {
        private readonly Func<IModelsDirectoryApi> _originalClient;
        private readonly Func<IModelsDirectoryApi> _alternativeClient;

        public ModelsDirectoryApiMirroringClient(Func<IModelsDirectoryApi> originalClient, Func<IModelsDirectoryApi> alternativeClient)
        {
            _originalClient = originalClient;
            _alternativeClient = alternativeClient;
        }

        /// <summary>
        /// The action runs at most twice: the second run happens only after the first failed with
        /// HttpRequestException, and it runs outside the catch so its own errors propagate.
        /// </summary>
        private async Task Execute(Func<IModelsDirectoryApi, Task> action)
        {
            var originalRequestFailed = false;
            try
            {
                await action(_originalClient());
            }
            catch (HttpRequestException)
            {
                originalRequestFailed = true;
            }

            if (originalRequestFailed)
                await action(_alternativeClient());
        }
        
        /// <summary>
        /// Same fallback for calls with a result; the empty catch lets control fall through to the
        /// second client.
        /// </summary>
        private async Task<T> Execute<T>(Func<IModelsDirectoryApi, Task<T>> action)
        {
            try
            {
                return await action(_originalClient());
            }
            catch (HttpRequestException)
            {
            }

            return await action(_alternativeClient());
        }

        public Task<Maybe<PollTask[]>> GetTasksFor(int manufacturerId, string modelKey, TaskInclusionPolicy include = TaskInclusionPolicy.Default)
        {
            return Execute(c => c.GetTasksFor(manufacturerId, modelKey, include));
        }

        public Task<Manufacturer[]> GetManufacturers(ManufacturersFilter filter)
        {
            return Execute(c => c.GetManufacturers(filter));
        }

        public Task EnsureModelAvailable(int manufacturerId, string printerKey, OidModelSaveRequest saveRequest)
        {
            return Execute(c => c.EnsureModelAvailable(manufacturerId, printerKey, saveRequest));
        }

        public Task<Maybe<OidModel>> GetModel(int manufacturerId, string printerKey)
        {
            return Execute(c => c.GetModel(manufacturerId, printerKey));
        }
    }
}
