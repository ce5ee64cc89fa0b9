/*
 * Wraps one walked variable as an SNMP response PDU: the constructor puts it in a new one-item
 * list, and the request id, error status and error index all read as zero.
 */
using System.Collections.Generic;
using Lextm.SharpSnmpLib;

namespace GartaRa.SnmpService.TransactionalPolling
{
    /// <summary>
    /// An error-free response PDU holding one walked variable, for FakeSnmpMessage.
    /// </summary>
    public class FakePdu : ISnmpPdu
    {
        public FakePdu(Variable variable)
        {
            Variables = new List<Variable> { variable };
        }

        public SnmpType TypeCode => SnmpType.ResponsePdu;
        public Integer32 RequestId => Integer32.Zero;
        public Integer32 ErrorStatus => Integer32.Zero;
        public Integer32 ErrorIndex => Integer32.Zero;
        public IList<Variable> Variables { get; }
    }
}
