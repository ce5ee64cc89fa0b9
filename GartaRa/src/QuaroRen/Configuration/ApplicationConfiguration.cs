using System.Configuration;

namespace QuaroRen.Configuration
{
	public static class ApplicationConfiguration
	{
		public static ApplicationSettings AppSettings { get; private set; }
		public static ConnectionStrings ConnectionStrings { get; private set; }

		/// <summary>
		/// Runs once, on first access. An exception here resurfaces as TypeInitializationException
		/// on every later access.
		/// </summary>
		static ApplicationConfiguration()
		{
			var configuration = OpenApplicationConfiguration();
			AppSettings = new ApplicationSettings(configuration);
			ConnectionStrings = new ConnectionStrings(configuration);
		}

		/// <summary>
		/// Opens the .config file of the assembly holding this code (GartaRa.dll.config beside
		/// GartaRa.dll), which is the program's own file and is also found when a test host loads
		/// the assembly. A missing file gives empty settings.
		/// </summary>
		private static System.Configuration.Configuration OpenApplicationConfiguration()
		{
            return ConfigurationManager.OpenExeConfiguration(typeof(ApplicationConfiguration).Assembly.Location);
        }
	}
}
