/*
 * Manufacturer record with a numeric id, a name and a short name, deserialized from JSON by
 * GetManufacturers.
 */
namespace _valrevel.ModelsDirectory.Api.Client.Models
{
	public class Manufacturer
	{
		public int Id { get; set; }
		public string Name { get; set; }
		public string ShortName { get; set; }
	}
}
