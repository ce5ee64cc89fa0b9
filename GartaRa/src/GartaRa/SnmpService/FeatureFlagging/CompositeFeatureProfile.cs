/*
 * Combines several feature profiles. A feature counts as present if any profile has it, and
 * GetFeature requires exactly one profile to claim it.
 */
using System;
using System.Linq;

namespace GartaRa.SnmpService.FeatureFlagging
{
    public class CompositeFeatureProfile : IFeatureProfile
    {
        private readonly IFeatureProfile[] _featureProfiles;

        public CompositeFeatureProfile(params IFeatureProfile[] featureProfiles)
        {
            _featureProfiles = featureProfiles;
        }

        public bool HasFeature(Feature feature)
        {
            return _featureProfiles.Any(x => x.HasFeature(feature));
        }

        public Feature GetFeature(Feature feature)
        {
            Feature answer = null;
            // Throws InvalidOperationException when a second profile also reports the feature,
            // even if both would return an equal feature, and also when no profile reports it.
            foreach (var featureProfile in _featureProfiles)
            {
                if (featureProfile.HasFeature(feature))
                {
                    if (answer != null)
                    {
                        throw new InvalidOperationException();
                    }
                    answer = featureProfile.GetFeature(feature);
                }
            }

            if (answer != null) return answer;

            throw new InvalidOperationException();
        }
    }
}
