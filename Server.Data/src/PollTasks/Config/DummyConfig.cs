/*
 * Typed view over a poll task's config fields that exposes one Dummy string value.
 */
namespace Server.Data.PollTasks.Config
{
    public class DummyConfig : ReaderConfig
    {
        public string Dummy
        {
            get => GetExisting(nameof(Dummy)).Value;
            set => GetExisting(nameof(Dummy)).Value = value;
        }
    }
}
