/*
 * Poll task item from GetTasksFor's JSON; the nullable IncludeInTotals and Argument stay null when
 * the response leaves them out.
 */
namespace _valrevel.ModelsDirectory.Api.Client.Models
{
	public class PollTask
	{
		public string Type { get; set; }
		public string Meter { get; set; }
		public string Oid { get; set; }
		public string[] Oids { get; set; }
		public bool? IncludeInTotals { get; set; }
		public string ForcedValue { get; set; }
		public int? Argument { get; set; }
	}
}
