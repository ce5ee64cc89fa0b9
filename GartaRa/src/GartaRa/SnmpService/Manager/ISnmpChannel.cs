/*
 * Disposable SNMP channel bound to an IPEndPoint, with get, get-next, subtree and limited subtree
 * scan operations. Each result is wrapped in Maybe, so callers branch with MatchWith or Resolve
 * instead of checking for null.
 */
using System;
using System.Collections.Generic;
using System.Net;

using QuaroRen.Monads;

using Lextm.SharpSnmpLib;

namespace GartaRa.SnmpService.Manager
{
	public interface ISnmpChannel : IDisposable
	{
		IPEndPoint IPEndPoint { get; }

		Maybe<IList<Variable>> Get(IList<ObjectIdentifier> oidList);
		Maybe<Variable> Get(ObjectIdentifier oid);
		Maybe<Variable> GetNext(ObjectIdentifier oid);
		Maybe<IList<Variable>> GetSubtree(ObjectIdentifier oid);
		Maybe<IList<Variable>> ScanSubtree(ObjectIdentifier oid, UInt32 limit);
	}
}
