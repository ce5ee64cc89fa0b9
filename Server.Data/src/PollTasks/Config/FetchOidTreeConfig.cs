/*
 * Typed view over a poll task's config fields for fetching an OID tree, with an optional model
 * filter.
 */
namespace Server.Data.PollTasks.Config
{
    public class FetchOidTreeConfig : ReaderConfig
    {
        public string Oid { get => GetExisting(nameof(Oid)).Value; set => GetExisting(nameof(Oid)).Value = value; }
        public string ModelMatcher
        {
            get => Get("ModelFilter")?.Value;
            set
            {
                // Blank input leaves any existing filter unchanged.
                if (string.IsNullOrWhiteSpace(value))
                {
                    return;
                }

                GetExisting("ModelFilter").Value = value;
            }
        }
    }
}
