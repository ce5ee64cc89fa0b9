/*
 * Holds per-device SNMP connection data and, for SNMP v3, finds which pair of authentication and
 * privacy protocols the agent accepts. FindAuthMode merges USM credentials from environment and
 * location settings, decodes the stored passwords with XorEncoding, then builds candidate privacy
 * providers and probes each through TestAuth until one gets an acceptable answer. A passing probe
 * stores the provider and protocol pair on the object and replaces LastResponseMessage, which each
 * later probe passes as its discovery context. XorEncoding supplies salt creation and the matching
 * encode and decode for the stored password hashes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Messaging;
using Lextm.SharpSnmpLib.Security;
using GartaRa.Data.CollectedData;
using Server.Data.Dto;

namespace GartaRa.SnmpService.Manager
{

    /// <summary>
    /// Used by SnmpManager to store SNMP specific (equipment specific) data
    /// </summary>
    public class SnmpCredentials
    {
        /// <summary>
        /// SNMP version used for communication
        /// </summary>
        public VersionCode SnmpVersion { get; set; }

        /// <summary>
        /// Community used for SNMP v1 or v2 communication
        /// </summary>
        public string Community { get; set; }

        /// <summary>
        /// Target IP Address
        /// </summary>
        public IPAddress IpAddress { get; set; }

        /// <summary>
        /// Last response message received
        /// </summary>
        public ISnmpMessage LastResponseMessage { get; set; }

        /// <summary>
        /// Privacy provider for SNMP v3
        /// </summary>
        public IPrivacyProvider Privacy { get; set; }

        /// <summary>
        /// Username used for SNMP v3 communication
        /// </summary>
        public OctetString Username { get; set; }

        /// <summary>
        /// Target Port
        /// </summary>
        public int Port { get; set; }

        /// <summary>
        ///  Context name for SNMP v3, default is empty string
        /// </summary>
        public string ContextName { get; private set; } = "";

        /// <summary>
        /// Auth protocol indicator that works
        /// </summary>
        public Snmp3AuthProtocol? Snmp3Auth { get; private set; }

        /// <summary>
        /// Priv protocol indicator that works
        /// </summary>
        public Snmp3PrivProtocol? Snmp3Priv { get; private set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="snmpVersion"></param>
        /// <param name="community"></param>
        /// <param name="ipAddress"></param>
        /// <param name="lastResponseMessage"></param>
        public SnmpCredentials(VersionCode snmpVersion, string community, IPAddress ipAddress, ReportMessage lastResponseMessage)
        {
            // Port starts at 161, the standard SNMP agent port; Privacy, Username and the protocol
            // pair stay unset until a v3 FindAuthMode succeeds.
            SnmpVersion = snmpVersion;
            Community = community;
            IpAddress = ipAddress;
            LastResponseMessage = lastResponseMessage;
            Port = 161;
        }

        /// <summary>
        /// Environment settings win over location settings: the username when it is not blank, and
        /// each priv or auth hash only together with its own salt. A hash and a salt from different
        /// sources are therefore never mixed; an environment priv hash without a priv salt leaves
        /// both location priv values in place.
        /// </summary>
        public bool FindAuthMode(IEnvironmentSettings environmentSettings, LocationDto locationSettings, Snmp3AuthProtocol? probableAuth, Snmp3PrivProtocol? probablePriv)
        {
            var usmUsername = !string.IsNullOrWhiteSpace(environmentSettings.Settings.UsmUsername) ? environmentSettings.Settings.UsmUsername : locationSettings.UsmUsername;
            var privPasswordHash = locationSettings.UsmPrivPasswordHash;
            var privSalt = locationSettings.UsmPrivPasswordSalt;
            var authPasswordHash = locationSettings.UsmAuthPasswordHash;
            var authSalt = locationSettings.UsmAuthPasswordSalt;

            if (!string.IsNullOrEmpty(environmentSettings.Settings.UsmPrivPasswordHash) && !string.IsNullOrEmpty(environmentSettings.Settings.UsmPrivPasswordSalt))
            {
                privPasswordHash = environmentSettings.Settings.UsmPrivPasswordHash;
                privSalt = environmentSettings.Settings.UsmPrivPasswordSalt;
            }

            if (!string.IsNullOrEmpty(environmentSettings.Settings.UsmAuthPasswordHash) && !string.IsNullOrEmpty(environmentSettings.Settings.UsmAuthPasswordSalt))
            {
                authPasswordHash = environmentSettings.Settings.UsmAuthPasswordHash;
                authSalt = environmentSettings.Settings.UsmAuthPasswordSalt;
            }

            return FindAuthMode(usmUsername, privPasswordHash, authPasswordHash, privSalt, authSalt, probableAuth, probablePriv);
        }

        /// <summary>
        /// For SNMP v3 assigns a first working IPrivacyProvider from all possible combinations
        /// </summary>
        /// <param name="username"></param>
        /// <param name="privPasswordHash"></param>
        /// <param name="authPasswordHash"></param>
        /// <param name="privPasswordSalt"></param>
        /// <param name="authPasswordSalt"></param>
        /// <param name="probableAuth"></param>
        /// <param name="probablePriv"></param>
        /// <returns>True if one could send a get request to the equipment</returns>
        public bool FindAuthMode(string username, string privPasswordHash, string authPasswordHash, string privPasswordSalt, string authPasswordSalt, Snmp3AuthProtocol? probableAuth, Snmp3PrivProtocol? probablePriv)
        {
            if (SnmpVersion != VersionCode.V3)
            {
                //we do not try to find valid SNMP v1 or v2 community
                return true;
            }

            // A null hash gives an empty password, while a non-null hash needs a valid Base64
            // salt, because otherwise the Base64 conversion in XorDec throws out of this method.
            var privPassword = privPasswordHash == null ? "" : XorEncoding.XorDec(privPasswordHash, privPasswordSalt);
            var authPassword = authPasswordHash == null ? "" : XorEncoding.XorDec(authPasswordHash, authPasswordSalt);

            // Username is replaced even when every probe later fails.
            Username = new OctetString(username ?? "");
            var privPasswordOctetStr = new OctetString(privPassword);
            var authPasswordOctetStr = new OctetString(authPassword);

            // The hinted pair is tried first, and only when both hints are given, so a known
            // combination costs a single probe; if that probe fails, the fixed sequence below
            // runs.
            if (probableAuth != null && probablePriv != null)
            {
                var authPriv = CreateSnmp3PrivacyProvider(authPasswordOctetStr, privPasswordOctetStr, probableAuth.Value, probablePriv.Value);

                if (TestAuth(authPriv, Username, LastResponseMessage))
                {
                    Privacy = authPriv;
                    Snmp3Auth = probableAuth.Value;
                    Snmp3Priv = probablePriv.Value;

                    return true;
                }
            }

            // The fallback order is DES, then AES128, then no privacy, each trying MD5 before
            // SHA1. The first pair whose probe passes wins; if none passes, Privacy and the
            // protocol pair keep their earlier values and false is returned.
            IPrivacyProvider authPrivMd5Des = CreateSnmp3PrivacyProvider(authPasswordOctetStr, privPasswordOctetStr, Snmp3AuthProtocol.MD5, Snmp3PrivProtocol.DES);
            if (TestAuth(authPrivMd5Des, Username, LastResponseMessage))
            {
                Privacy = authPrivMd5Des;
                Snmp3Auth = Snmp3AuthProtocol.MD5;
                Snmp3Priv = Snmp3PrivProtocol.DES;
                return true;
            }
            IPrivacyProvider authPrivSha1Des = CreateSnmp3PrivacyProvider(authPasswordOctetStr, privPasswordOctetStr, Snmp3AuthProtocol.SHA1, Snmp3PrivProtocol.DES);
            if (TestAuth(authPrivSha1Des, Username, LastResponseMessage))
            {
                Privacy = authPrivSha1Des;
                Snmp3Auth = Snmp3AuthProtocol.SHA1;
                Snmp3Priv = Snmp3PrivProtocol.DES;
                return true;
            }

            IPrivacyProvider authPrivMd5Aes = CreateSnmp3PrivacyProvider(authPasswordOctetStr, privPasswordOctetStr, Snmp3AuthProtocol.MD5, Snmp3PrivProtocol.AES128);
            if (TestAuth(authPrivMd5Aes, Username, LastResponseMessage))
            {
                Privacy = authPrivMd5Aes;
                Snmp3Auth = Snmp3AuthProtocol.MD5;
                Snmp3Priv = Snmp3PrivProtocol.AES128;
                return true;
            }
            IPrivacyProvider authPrivSha1Aes = CreateSnmp3PrivacyProvider(authPasswordOctetStr, privPasswordOctetStr, Snmp3AuthProtocol.SHA1, Snmp3PrivProtocol.AES128);
            if (TestAuth(authPrivSha1Aes, Username, LastResponseMessage))
            {
                Privacy = authPrivSha1Aes;
                Snmp3Auth = Snmp3AuthProtocol.SHA1;
                Snmp3Priv = Snmp3PrivProtocol.AES128;
                return true;
            }

            IPrivacyProvider authPrivMd5None = CreateSnmp3PrivacyProvider(authPasswordOctetStr, privPasswordOctetStr, Snmp3AuthProtocol.MD5, Snmp3PrivProtocol.None);
            if (TestAuth(authPrivMd5None, Username, LastResponseMessage))
            {
                Privacy = authPrivMd5None;
                Snmp3Auth = Snmp3AuthProtocol.MD5;
                Snmp3Priv = Snmp3PrivProtocol.None;
                return true;
            }
            IPrivacyProvider authPrivSha1None = CreateSnmp3PrivacyProvider(authPasswordOctetStr, privPasswordOctetStr, Snmp3AuthProtocol.SHA1, Snmp3PrivProtocol.None);
            if (TestAuth(authPrivSha1None, Username, LastResponseMessage))
            {
                Privacy = authPrivSha1None;
                Snmp3Auth = Snmp3AuthProtocol.SHA1;
                Snmp3Priv = Snmp3PrivProtocol.None;
                return true;
            }

            // This last pair has no authentication and no privacy, which TestAuth accepts without
            // any security parameters as long as the answer is not a report.
            IPrivacyProvider authPrivNoNone = CreateSnmp3PrivacyProvider(authPasswordOctetStr, privPasswordOctetStr, Snmp3AuthProtocol.No, Snmp3PrivProtocol.None);
            if (TestAuth(authPrivNoNone, Username, LastResponseMessage))
            {
                Privacy = authPrivNoNone;
                Snmp3Auth = Snmp3AuthProtocol.No;
                Snmp3Priv = Snmp3PrivProtocol.None;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Creates Privacy object for the specified auth and priv protocols
        /// Protocol packs: https://www.alliedtelesis.com/us/en/documents/secure-snmp-with-aes-and-sha-2-feature-overview-and-configuration-guide
        /// </summary>
        /// <param name="authPasswordOctetStr"></param>
        /// <param name="privPasswordOctetStr"></param>
        /// <param name="snmp3Auth"></param>
        /// <param name="snmp3Priv"></param>
        /// <returns></returns>
        private IPrivacyProvider CreateSnmp3PrivacyProvider(OctetString authPasswordOctetStr, OctetString privPasswordOctetStr, Snmp3AuthProtocol snmp3Auth, Snmp3PrivProtocol snmp3Priv)
        {
            // The authentication provider is built first because each privacy provider wraps it.
            // With privacy None the priv password is not used. A protocol value outside the listed
            // cases throws ArgumentException.
            IAuthenticationProvider authenticationProvider;
            switch (snmp3Auth)
            {
                case Snmp3AuthProtocol.No:
                    authenticationProvider = DefaultAuthenticationProvider.Instance;
                    break;
                case Snmp3AuthProtocol.MD5:
                    authenticationProvider = new MD5AuthenticationProvider(authPasswordOctetStr);
                    break;
                case Snmp3AuthProtocol.SHA1:
                    authenticationProvider = new SHA1AuthenticationProvider(authPasswordOctetStr);
                    break;
                default:
                    throw new ArgumentException();
            }

            IPrivacyProvider privacyProvider;
            switch (snmp3Priv)
            {
                case Snmp3PrivProtocol.None:
                    privacyProvider = new DefaultPrivacyProvider(authenticationProvider);
                    break;
                case Snmp3PrivProtocol.AES128:
                    privacyProvider = new AESPrivacyProvider(privPasswordOctetStr, authenticationProvider);
                    break;
                case Snmp3PrivProtocol.DES:
                    privacyProvider = new DESPrivacyProvider(privPasswordOctetStr, authenticationProvider);
                    break;
                default:
                    throw new ArgumentException();
            }

            return privacyProvider;
        }

        /// <summary>
        /// Tests wheither a provided username & authentication options are valid 
        /// for the target equipments that the reference was made by the object creator
        /// </summary>
        private bool TestAuth(IPrivacyProvider privacy, OctetString username, ISnmpMessage lastResponseMessage)
        {
            // The probe is a single GET on a fixed OID; only the answer's error status and
            // security parameters are inspected, never the returned value.
            var variable = new Variable(new ObjectIdentifier("1.3.6.1.2.1.43"));
            // Passing the cached message lets the library take the agent's engine ID, boots and
            // time from it when building the v3 request.
            var getRequestMessage = new GetRequestMessage(
                    SnmpVersion,
                    Messenger.NextMessageId,
                    Messenger.NextRequestId,
                    username,
                    new OctetString(ContextName),
                    new[] { variable },
                    privacy,
                    Messenger.MaxMessageSize,
                    lastResponseMessage
                );

            try
            {
                // The probe waits up to 2500 ms; a timeout or any other exception ends it with
                // false.
                ISnmpMessage report = getRequestMessage.GetResponse(2500, new IPEndPoint(IpAddress, Port));

                // If the agent replies with a single-variable report saying the request fell
                // outside its time window, the request is sent once more using that report as
                // context, since the report carries the agent's current state. The retry's answer,
                // whatever it is, goes through the checks below.
                if (report.Pdu().Variables.Count == 1 && report is ReportMessage && report.Pdu().Variables[0].Id == Messenger.NotInTimeWindow)
                {
                    report = new GetRequestMessage(
                        SnmpVersion,
                        Messenger.NextMessageId,
                        Messenger.NextRequestId,
                        username,
                        new OctetString(ContextName),
                        new[] { variable },
                        privacy,
                        Messenger.MaxMessageSize,
                        report
                    ).GetResponse(2500, new IPEndPoint(IpAddress, Port));
                }

                // A mode without privacy gets no privacy parameters back, and one without
                // authentication no authentication parameters either; an agent refusing such a
                // mode answers with a report.
                var noPrivacy = privacy is DefaultPrivacyProvider;
                var noAuthentication = (privacy as DefaultPrivacyProvider)?.AuthenticationProvider is DefaultAuthenticationProvider;
                // With MD5 and DES, an answer without privacy parameters fails; with no
                // authentication and no privacy, a non-report answer passes even without either
                // parameter.
                if (report.Pdu().ErrorStatus.ToErrorCode() != ErrorCode.NoError ||
                    (report.Parameters.AuthenticationParameters == OctetString.Empty && (!noAuthentication || report is ReportMessage)) ||
                    (report.Parameters.PrivacyParameters == OctetString.Empty && !noPrivacy))
                    return false;

                // Only a passing probe updates the cache, so later probes and requests start from
                // the latest accepted engine state.
                LastResponseMessage = report;
            }
            catch (Lextm.SharpSnmpLib.Messaging.TimeoutException)
            {
                return false;
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Override current context name
        /// </summary>
        public void SetContextName(string contextName)
        {
            // The call is ignored for v1 and v2c; for v3 the new name is used in the scope of
            // every later TestAuth request.
            if (SnmpVersion == VersionCode.V3)
            {
                ContextName = contextName;
            }
        }

        /// <summary>
        /// Override context name of the last cached report message
        /// </summary>
        private static ReportMessage OverrideContextName(ISnmpMessage report, string contextName)
        {
            // Builds a new report that copies version, header, security parameters and privacy
            // from the given message, keeping the scope's engine ID and PDU but replacing its
            // context name.
            return new ReportMessage(
                report.Version,
                report.Header,
                report.Parameters,
                new Scope(
                    report.Scope.ContextEngineId,
                    new OctetString(contextName),
                    report.Pdu()),
                report.Privacy,
                new byte[0]
            );
        }

        public void SetLastResponseMessage(ISnmpMessage lastResponseMessage)
        {
            // The message is stored without any check and becomes the discovery context for later
            // probes.
            LastResponseMessage = lastResponseMessage;
        }
    }

    /// <summary>
    /// Each password byte is XORed with the salt byte at the same position and with a fixed byte,
    /// so XorEnc and XorDec undo each other when given the same salt and fixed byte.
    /// </summary>
    public static class XorEncoding
    {
        public static string CreateSalt(int size)
        {
            //Generate a cryptographic random number.
            System.Security.Cryptography.RNGCryptoServiceProvider rng = new System.Security.Cryptography.RNGCryptoServiceProvider();
            // Size random bytes become Base64 text of four characters per started group of three
            // bytes, so a size of 16 gives 24 characters. The salt's byte count limits how long a
            // password XorEnc can encode.
            byte[] buff = new byte[size];
            rng.GetBytes(buff);
            
            // Return a Base64 string representation of the random number.
            return Convert.ToBase64String(buff);
        }
        
        public static string XorDec(string passwordBase64, string saltBase64, byte hardcoded = 183)
        {
            byte[] saltBytes = Convert.FromBase64String(saltBase64);
            // Zip stops at the shorter input, so the result has as many bytes as the shorter of
            // the decoded password and the salt. For example, encoded 0xE6 with salt 0x10 and the
            // default 183 (0xB7) gives 0xE6 ^ 0x10 ^ 0xB7 = 0x41.
            var decrypted = Convert.FromBase64String(passwordBase64)
                .Zip(saltBytes, Tuple.Create)
                .Select(a => (byte)(a.Item1 ^ a.Item2 ^ hardcoded))
                .ToArray();

            // The bytes are read back as UTF-8, the same encoding XorEnc uses before XORing.
            return System.Text.Encoding.UTF8.GetString(decrypted);
        }

        /// <param name="password"></param>
        /// <param name="saltBase64"></param>
        /// <param name="hardcoded"></param>
        /// <returns></returns>
        public static string XorEnc(string password, string saltBase64, byte hardcoded = 183)
        {
            byte[] saltBytes = Convert.FromBase64String(saltBase64);
            
            IEnumerable<byte> passwordInBytes = System.Text.Encoding.UTF8.GetBytes(password);

            // Password bytes beyond the salt length are dropped. For example, 'A' (0x41) with salt
            // 0x10 and 0xB7 gives 0x41 ^ 0x10 ^ 0xB7 = 0xE6, which XorDec turns back into 0x41.
            byte[] encrypted = passwordInBytes.Zip(saltBytes, Tuple.Create)
                .Select(a => (byte)(a.Item1 ^ a.Item2 ^ hardcoded))
                .ToArray();

            return Convert.ToBase64String(encrypted);
        }
    }
}
