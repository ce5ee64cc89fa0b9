/*
 * Contract for one configuration entry, made of a string key and a string value.
 */
using System;

namespace QuaroRen.Configuration
{
	public interface ISetting
	{
		String Key { get; }
		String Value { get; }
	}
}
