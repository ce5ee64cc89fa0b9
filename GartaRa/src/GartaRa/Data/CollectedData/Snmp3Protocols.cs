namespace GartaRa.Data.CollectedData
{
    /// <summary>
    /// Stored as an integer in DiscoveredPrinter.snmp3Auth, so the values must not change.
    /// </summary>
    public enum Snmp3AuthProtocol
    {
        No = 0,
        MD5 = 1,
        SHA1 = 2
    }

    /// <summary>
    /// Stored as an integer in DiscoveredPrinter.snmp3Priv, so the values must not change.
    /// </summary>
    public enum Snmp3PrivProtocol
    {
        None = 0,
        DES = 1,
        AES128 = 2
    }
}
