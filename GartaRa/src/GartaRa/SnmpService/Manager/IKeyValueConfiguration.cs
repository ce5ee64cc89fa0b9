/*
 * String-keyed store with typed generic get and set, a default-value overload, removal, and an
 * explicit Save step.
 */
namespace GartaRa.SnmpService.Manager
{
	public interface IKeyValueConfiguration
	{
		void Set<TValueType>(string key, TValueType value);
		string Get(string key);
		TValueType Get<TValueType>(string key);
		TValueType Get<TValueType>(string key, TValueType defaultValue);
		void Remove(string key);
		void Save();
	}
}
