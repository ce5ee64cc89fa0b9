/*
 * Collects MeterEvent records in memory, in the order they are added, and hands them back on
 * request. Each EventSuccess, EventWarning and EventError overload builds one event with a fixed
 * status and passes it to AddEvent. The ObjectIdentifier overloads store the identifier's text, or
 * null when it is null. The string overloads store the given value in the Oid field as it is.
 * GetUserEvents returns the live list rather than a copy, so events added later show up in a list
 * already handed out.
 */
using System.Collections.Generic;
using GartaRa.Data.Remote;
using Lextm.SharpSnmpLib;

namespace GartaRa.SnmpService.Manager.Polling
{
    public class EventLog
    {
        /// <summary>
        /// The single store shared by every adder and returned as is by GetUserEvents.
        /// </summary>
        protected List<MeterEvent> UserLog;

        public EventLog()
        {
            UserLog = new List<MeterEvent>();
        }

        public void AddEvent(MeterEvent e)
        {
            UserLog.Add(e);
        }

        public void EventSuccess(string name, string type, ObjectIdentifier oid, string msg)
        {
            // oid?.ToString() leaves Oid null instead of throwing when no identifier is given.
            AddEvent(new MeterEvent {Status = MeterStatus.Success, Type = type, Name = name, Oid = oid?.ToString(), Details = msg});
        }

        public void EventSuccess(string name, string type, string value, string msg)
        {
            AddEvent(new MeterEvent { Status = MeterStatus.Success, Type = type, Name = name, Oid = value, Details = msg });
        }

        public void EventWarning(string name, string type, ObjectIdentifier oid, string msg)
        {
            MeterEvent e = new MeterEvent {Status = MeterStatus.Warning, Type = type, Name = name, Oid = oid?.ToString(), Details = msg};
            AddEvent(e);
        }

        public void EventWarning(string name, string type, string value, string msg)
        {
            MeterEvent e = new MeterEvent { Status = MeterStatus.Warning, Type = type, Name = name, Oid = value, Details = msg };
            AddEvent(e);
        }

        public void EventError(string name, string type, ObjectIdentifier oid, string msg)
        {
            MeterEvent e = new MeterEvent { Status = MeterStatus.Error, Type = type, Name = name, Oid = oid?.ToString(), Details = msg };
            AddEvent(e);
        }

        public void EventError(string name, string type, string value, string msg)
        {
            MeterEvent e = new MeterEvent { Status = MeterStatus.Error, Type = type, Name = name, Oid = value, Details = msg };
            AddEvent(e);
        }

        public List<MeterEvent> GetUserEvents()
        {
            return UserLog;
        }
    }
}
