/*
 * Model record that GetModel deserializes from JSON, holding the manufacturer id, the full model
 * key, the model name, and the sysObjectId, sysDescription and hrDevice strings.
 */
namespace _valrevel.ModelsDirectory.Api.Client.Models
{
	public class OidModel
	{
		public int ManufacturerId { get; set; }
		public string FullModelKey { get; set; }
		public string ModelName { get; set; }
		public string SysObjectId { get; set; }
		public string SysDescription { get; set; }
		public string HrDeviceId { get; set; }
		public string HrDeviceDescription { get; set; }
	}
}
