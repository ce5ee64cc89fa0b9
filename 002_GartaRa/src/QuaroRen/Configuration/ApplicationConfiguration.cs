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

		private static System.Configuration.Configuration OpenApplicationConfiguration()
		{
            return null;
        }
	}
}
