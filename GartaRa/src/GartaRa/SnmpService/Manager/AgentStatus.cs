/*
 * Tracks whether discovery, polling or report sending is running, plus a first-run flag, and lets
 * a caller claim a job only when the others allow it. Discovery and polling exclude each other.
 * Sending is refused during polling, during another send, and until the first polling has
 * finished. Each successful TryStarting call must be paired with its Finish call, or the flag
 * stays set and later claims keep failing.
 */
using System;

namespace GartaRa.SnmpService.Manager
{
    public class AgentStatus : IAgentStatus
    {
        /// <summary>
        /// One lock guards every flag check and update, so each test-and-set in the TryStarting
        /// methods is atomic and two threads cannot both claim the same job.
        /// </summary>
        private readonly object _statusLock = new object();
        
        public bool IsDiscovering { get; private set; }
        public bool IsPolling { get; private set; }
        public bool IsSending { get; private set; }
        public bool IsFirstRun { get; private set; }
        public event EventHandler<DiscoveryFinishedArgs> DiscoveryFinished;

        public AgentStatus()
        {
            IsFirstRun = true;
        }

        public void ResetFirstRunFlag()
        {
            lock (_statusLock)
            {
                if (IsFirstRun)
                {
                    IsFirstRun = false;
                }
            }
        }

        public bool TryStartingDiscovery()
        {
            lock (_statusLock)
            {
                if (IsDiscovering || IsPolling)
                {
                    return false;
                }

                IsDiscovering = true;
                return true;
            }
        }

        public bool TryStartingPolling()
        {
            lock (_statusLock)
            {
                if (IsDiscovering || IsPolling)
                {
                    return false;
                }

                IsPolling = true;
                return true;
            }
        }

        public bool TryStartingReportSending()
        {
            lock (_statusLock)
            {
                // Discovery is not checked here, so a report can be sent while discovery runs.
                if (IsFirstRun || IsPolling || IsSending)
                {
                    return false;
                }

                IsSending = true;
                return true;
            }
        }

        public void FinishDiscovery()
        {
            lock (_statusLock)
            {
                IsDiscovering = false;
            }
            // Raised after the lock is released. IsFirstRun is read at that moment, so a discovery
            // that finishes before any polling has finished reports true.
            OnDiscoveryFinished();
        }

        protected void OnDiscoveryFinished()
        {
            DiscoveryFinished?.Invoke(this, new DiscoveryFinishedArgs(IsFirstRun));
        }

        public void FinishPolling()
        {
            lock (_statusLock)
            {
                // Taking the same lock again on this thread is fine because Monitor is reentrant.
                // The first-run flag clears before polling is marked done, so a sending claim that
                // sees polling stopped also sees first run over.
                ResetFirstRunFlag();
                IsPolling = false;
            }
        }

        public void FinishReportSending()
        {
            lock (_statusLock)
            {
                IsSending = false;
            }
        }
    }

    public class DiscoveryFinishedArgs : EventArgs
    {
        private readonly bool _isFirstRun;

        public bool IsFirstRun => _isFirstRun;

        public DiscoveryFinishedArgs(bool isFirstRun)
        {
            _isFirstRun = isFirstRun;
        }
    }
}
