/*
 * Asynchronous client contract for the models directory: poll tasks and models for a manufacturer
 * and model key, manufacturers by filter, and a call that ensures a model exists from a save
 * request. In HttpModelsDirectoryApi, a 404 on a lookup arrives as None.
 */
using System.Threading.Tasks;

using QuaroRen.Monads;

using _valrevel.ModelsDirectory.Api.Client.Models;

namespace _valrevel.ModelsDirectory.Api.Client
{
	public interface IModelsDirectoryApi
	{
		Task<Maybe<PollTask[]>> GetTasksFor(int manufacturerId, string modelKey, TaskInclusionPolicy include = TaskInclusionPolicy.Default);
		Task<Manufacturer[]> GetManufacturers(ManufacturersFilter filter);
		Task EnsureModelAvailable(int manufacturerId, string modelKey, OidModelSaveRequest saveRequest);
		Task<Maybe<OidModel>> GetModel(int manufacturerId, string modelKey);
	}
}
