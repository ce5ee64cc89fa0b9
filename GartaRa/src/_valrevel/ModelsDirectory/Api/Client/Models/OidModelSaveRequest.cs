/*
 * Body that EnsureModelAvailable's PUT sends as JSON. It has OidModel's fields minus
 * ManufacturerId, which travels in the URL instead.
 */
namespace _valrevel.ModelsDirectory.Api.Client.Models
{
	public class OidModelSaveRequest
	{
		public string ModelName { get; set; }
		public string FullModelKey { get; set; }
		public string SysObjectId { get; set; }
		public string SysDescription { get; set; }
		public string HrDeviceId { get; set; }
		public string HrDeviceDescription { get; set; }
	}
}
