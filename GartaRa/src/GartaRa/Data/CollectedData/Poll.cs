using System;

namespace GartaRa.Data.CollectedData
{
    public interface IPoll
    {
        long? Id { get; }

        void Complete();

        void Cancel();
    }

    /// <summary>
    /// One row of the Poll table. A null EndDate marks a poll that has not completed, a null
    /// ReportDate one that has not been reported.
    /// </summary>
    public abstract class Poll : IPoll
    {
        public long? Id { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public DateTime? ReportDate { get; set; }

        public abstract void Complete();

        public abstract void Cancel();
    }

    public interface IDiscovery
    {
        long? Id { get; }

        void Complete();
    }

    /// <summary>
    /// One row of the Discovery table. A null EndDate marks a discovery that has not completed.
    /// </summary>
    public abstract class Discovery : IDiscovery
    {
        public long? Id { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public abstract void Complete();
    }
}
