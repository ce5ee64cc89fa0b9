/*
 * Contract for settings looked up by string key, exported as either setting or string
 * dictionaries.
 */
using System;
using System.Collections.Generic;

namespace QuaroRen.Configuration
{
	public interface ISettingsCollection<TSetting>
	 where TSetting : ISetting
	{
		TSetting this[String key] { get; }
		TSetting Get(String key);
		Boolean Contains(String key);
		IDictionary<String, ISetting> AsDictionary();
		IDictionary<String, String> AsStringDictionary();
	}
}
