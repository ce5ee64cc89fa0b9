/*
 * A profile over a fixed array of features, matched by Feature equality. GetFeature returns the
 * stored instance, and Single throws if the feature is missing or listed twice.
 */
using System.Linq;

namespace GartaRa.SnmpService.FeatureFlagging
{
    public class SimpleFeatureProfile : IFeatureProfile 
    {
        private readonly Feature[] _features;

        public SimpleFeatureProfile(params Feature[] features)
        {
            _features = features;
        }

        public bool HasFeature(Feature feature)
        {
            return _features.Contains(feature);
        }

        public Feature GetFeature(Feature feature)
        {
            return _features.Single(f => f.Equals(feature));
        }
    }
}
