/*
 * Base for typed views over a PollTaskDefinition's config fields. Subclasses read and write named
 * string fields through these helpers, which work directly on the task's ConfigFields list.
 * PollTask must be set before any helper runs; GetConfig sets it.
 */
namespace Server.Data.PollTasks.Config
{
    using System.Linq;

    public abstract class ReaderConfig
    {
        public PollTaskDefinition PollTask { get; set; }

        protected ConfigField Get(string name)
        {
            return this.PollTask.ConfigFields.FirstOrDefault(f => f.Name == name);
        }

        protected string[] GetExistingConfigFields(string name)
        {
            return this.PollTask.ConfigFields.Where(f => f.Name == name).Select(x => x.Value).ToArray();
        }
        protected ConfigField GetExisting(string name)
        {
            // A lookup returns the first field with that name. A miss appends a field with a null
            // value, so even a read through this helper changes the task.
            var existing = this.Get(name);
            if (existing != null)
            {
                return existing;
            }

            existing = new ConfigField { Name = name, Value = null };
            this.PollTask.ConfigFields.Add(existing);
            return existing;
        }
        protected void OverwriteConfigMultiFields(string name, params string[] values)
        {
            // ToArray takes a snapshot of the matches, so the removals below do not change the
            // list while it is being enumerated.
            var existing = this.PollTask.ConfigFields.Where(f => f.Name == name).ToArray();
            foreach (var item in existing)
            {
                this.PollTask.ConfigFields.Remove(item);
            }
            foreach (var value in values.Where(x => !string.IsNullOrEmpty(x)))
            {
                this.PollTask.ConfigFields.Add(new ConfigField { Name = name, Value = value });
            }
        }
    }
}
