/*
 * Asks the models directory to make each model available once per registry instance, remembering
 * descriptors already sent in a concurrent in-memory bag.
 */
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using _valrevel.ModelsDirectory.Api.Client;
using _valrevel.ModelsDirectory.Api.Client.Models;

namespace GartaRa.SnmpService.Manager
{
    public class ModelsRegistry
    {
        private readonly IModelsDirectoryApi _modelsDirectoryApi;

        private readonly ConcurrentBag<ModelDescriptor> _registeredModels;

        public ModelsRegistry(IModelsDirectoryApi modelsDirectoryApi)
        {
            _modelsDirectoryApi = modelsDirectoryApi;
            _registeredModels = new ConcurrentBag<ModelDescriptor>();
        }

        /// <summary>
        /// Descriptors without a manufacturer number or with an empty printer key are ignored. A
        /// descriptor is recorded only after EnsureModelAvailable completes, so if that call
        /// throws, the same descriptor is sent again next time. Contains compares by the descriptor
        /// type's own equality.
        /// </summary>
        public async Task RegisterModel(ModelDescriptor modelDescriptor)
        {
            if (!modelDescriptor.ManufacturerId.HasValue || string.IsNullOrEmpty(modelDescriptor.PrinterKey))
                return;

            var isModelRegistered = _registeredModels.Contains(modelDescriptor);
            if (isModelRegistered)
                return;
            
            await _modelsDirectoryApi.EnsureModelAvailable(modelDescriptor.ManufacturerId.Value, modelDescriptor.PrinterKey, new OidModelSaveRequest
            {
                SysDescription = modelDescriptor.SysDescription,
                FullModelKey = modelDescriptor.PrinterKey,
                ModelName = modelDescriptor.ModelName
            });
            
            _registeredModels.Add(modelDescriptor);
        }
    }
}
