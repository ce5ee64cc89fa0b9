/*
 * Contract over a Microsoft.Data.Sqlite connection with open, close, cleanup, and reading and
 * writing a stored agent version.
 */
using Microsoft.Data.Sqlite;

namespace GartaRa.SnmpService.Manager
{
	public interface IDatabase
	{
		SqliteConnection Connection { get; }
		void Open();
		void Close();
		string GetAgentVersionFromDb();
		void StoreAgentVersion(string version);
		void Cleanup();
	}
}
