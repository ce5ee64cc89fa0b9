/*
 * Contract that answers whether a Feature is present and returns a Feature for a given one.
 */
namespace GartaRa.SnmpService.FeatureFlagging
{
	public interface IFeatureProfile
	{
		bool HasFeature(Feature feature);
		Feature GetFeature(Feature feature);
	}
}
