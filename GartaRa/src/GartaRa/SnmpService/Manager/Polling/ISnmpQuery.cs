/*
 * Contract that issues an SNMP query for one OID and returns either one ISnmpMessage or a list of
 * them.
 */
using System.Collections.Generic;
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Messaging;

namespace GartaRa.SnmpService.Manager.Polling
{
	public interface ISnmpQuery
	{
		ISnmpMessage Query(ObjectIdentifier oid);
		List<ISnmpMessage> QueryList(ObjectIdentifier oid);
	}
}
