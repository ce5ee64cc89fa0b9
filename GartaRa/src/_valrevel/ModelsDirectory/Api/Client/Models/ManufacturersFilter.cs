/*
 * Options for listing manufacturers; AvailableForAgent adds availableForAgent=true to the URL.
 */
namespace _valrevel.ModelsDirectory.Api.Client.Models
{
	public class ManufacturersFilter
	{
		public bool AvailableForAgent { get; set; }
	}
}
