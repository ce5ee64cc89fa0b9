namespace _valrevel.ModelsDirectory.Api.Client
{
	/// <summary>
	/// Which poll tasks the directory returns for a model. Default adds no include parameter to the
	/// request; other members would be sent by name.
	/// </summary>
	public enum TaskInclusionPolicy
	{
		Default
	}
}
