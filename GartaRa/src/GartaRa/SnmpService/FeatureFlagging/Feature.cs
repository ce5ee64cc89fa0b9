using System;

namespace GartaRa.SnmpService.FeatureFlagging
{
    /// <summary>
    /// Features compare by name only, ignoring case. Value is not compared, so a key without a
    /// value matches a configured feature that has one.
    /// </summary>
    public class Feature
    {
        private readonly string _feature;

        public string Value { get; }

        public Feature(string feature)
        {
            // Null, empty or whitespace names throw, so _feature is never null after construction.
            if (string.IsNullOrWhiteSpace(feature))
            {
                throw new ArgumentException("Invalid feature name: " + feature, nameof(feature));
            }
            _feature = feature;
        }

        public Feature(string feature, string value)
            : this(feature)
        {
            Value = value;
        }

        protected bool Equals(Feature other)
        {
            return string.Equals(_feature, other._feature, StringComparison.OrdinalIgnoreCase);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((Feature) obj);
        }

        public override int GetHashCode()
        {
            return _feature?.GetHashCode(StringComparison.OrdinalIgnoreCase) ?? 0;
        }

        public override string ToString()
        {
            return _feature;
        }
    }

    /// <summary>
    /// Lookup keys without values. GetFeature returns the matching configured instance, which may
    /// carry a value.
    /// </summary>
    public static class Features
    {
        public static readonly Feature CreateAccount = new Feature("CreateAccount");
        public static readonly Feature Standalone = new Feature("Standalone");
        public static readonly Feature Setup = new Feature("Setup");
        public static readonly Feature LocationId = new Feature("LocationId");
    }
}
