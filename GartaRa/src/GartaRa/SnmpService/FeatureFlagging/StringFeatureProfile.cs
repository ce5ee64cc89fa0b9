/*
 * A profile built from a comma-separated list of feature names; a null string is rejected in the
 * constructor.
 */
using System;
using System.Linq;

namespace GartaRa.SnmpService.FeatureFlagging
{
    public class StringFeatureProfile : IFeatureProfile
    {
        private readonly Feature[] _features;

        public StringFeatureProfile(string featureString)
        {
            if (featureString == null) throw new ArgumentNullException(nameof(featureString));

            // Entries are trimmed and blank ones dropped, so " a, b,,c " yields a, b and c; a
            // repeated name is kept twice, which makes GetFeature's Single throw for that name.
            _features = featureString.Split(',')
                .Select(x => x.Trim())
                .Where(x => x != "")
                .Select(x => new Feature(x))
                .ToArray();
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
