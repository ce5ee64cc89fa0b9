/*
 * Turns SNMP variable bindings, taken from a message's PDU or from any sequence, into one string
 * by formatting each binding with FormatVariable and joining the results with a separator.
 */
using System.Collections.Generic;
using System.Linq;
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Messaging;

namespace GartaRa.SnmpService.Manager.Polling.Queries
{
    public static class VariablesFormattingExtensions
    {
        /// <summary>
        /// A null message, PDU or variable list gives an empty string.
        /// </summary>
        public static string FormatVariables(this ISnmpMessage message, string separator = ";") =>
            string.Join(separator, message?.Pdu()?.Variables?.Select(FormatVariable).ToArray() ?? new string[] { });
        
        public static string FormatVariables(this IEnumerable<Variable> variables, string separator = ";") =>
            string.Join(separator, variables.Select(FormatVariable).ToArray());
    
        public static string FormatVariable(this Variable variable)
        {
            if (variable == null)
            {
                return "NULL";
            }
            
            // Bindings with no data or with SNMP Null data show only their OID; others add the
            // type code in braces and the value, as "Id {TypeCode}: value".
            if (variable.Data != null && !variable.Data.Equals(new Null()))
            {
                return $"{variable.Id} {{{variable.Data.TypeCode}}}: {variable.Data}";
            }

            return $"{variable.Id}";
        }
    }
}
