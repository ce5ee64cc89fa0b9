// Part of the replacement for Lextm.SharpSnmpLib (see Data.cs): the User-based Security Model of
// RFC 3414 (password to key, key localisation, HMAC-MD5-96, HMAC-SHA-96, CBC-DES) and RFC 3826
// (AES-128 CFB), written from the RFCs.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;

namespace Lextm.SharpSnmpLib.Security
{
    /// <summary>
    /// This interface declares no members, unlike the library's one, which declares the hashing
    /// operations. Here Codec finds the keys by testing for the concrete MD5 or SHA-1 provider, so
    /// any other implementation counts as no authentication.
    /// </summary>
    public interface IAuthenticationProvider
    {
    }

    /// <summary>
    /// This interface declares no members, unlike the library's one, which declares encryption,
    /// decryption and the authentication provider. Here Codec picks AES, DES or no privacy by the
    /// concrete type, so any other implementation counts as no privacy.
    /// </summary>
    public interface IPrivacyProvider
    {
    }

    /// <summary>noAuth.</summary>
    public sealed class DefaultAuthenticationProvider : IAuthenticationProvider
    {
        private DefaultAuthenticationProvider()
        {
        }

        public static DefaultAuthenticationProvider Instance { get; } = new DefaultAuthenticationProvider();
    }

    /// <summary>HMAC-MD5-96 (RFC 3414 §6).</summary>
    public sealed class MD5AuthenticationProvider : IAuthenticationProvider
    {
        public MD5AuthenticationProvider(OctetString phrase)
        {
            Keys = new UsmKeys(phrase, false);
        }

        internal UsmKeys Keys { get; }
    }

    /// <summary>HMAC-SHA-96 (RFC 3414 §7).</summary>
    public sealed class SHA1AuthenticationProvider : IAuthenticationProvider
    {
        public SHA1AuthenticationProvider(OctetString phrase)
        {
            Keys = new UsmKeys(phrase, true);
        }

        internal UsmKeys Keys { get; }
    }

    /// <summary>noPriv.</summary>
    public sealed class DefaultPrivacyProvider : IPrivacyProvider
    {
        public DefaultPrivacyProvider(IAuthenticationProvider auth)
        {
            AuthenticationProvider = auth;
        }

        public IAuthenticationProvider AuthenticationProvider { get; }
    }

    /// <summary>AES-128 in CFB-128 mode (RFC 3826).</summary>
    public sealed class AESPrivacyProvider : IPrivacyProvider
    {
        private long _salt = RandomNumberGenerator.GetInt32(int.MaxValue);

        public AESPrivacyProvider(OctetString phrase, IAuthenticationProvider auth)
        {
            AuthenticationProvider = auth;
            Phrase = phrase;
        }

        internal IAuthenticationProvider AuthenticationProvider { get; }
        internal OctetString Phrase { get; }

        internal byte[] Encrypt(byte[] key, int boots, int time, byte[] data, out byte[] privParameters)
        {
            privParameters = BitConverter.GetBytes(Interlocked.Increment(ref _salt));
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(privParameters);
            }

            return Cfb(key, boots, time, privParameters, data, true);
        }

        internal static byte[] Cfb(byte[] key, int boots, int time, byte[] privParameters, byte[] data, bool encrypt)
        {
            if (privParameters.Length != 8)
            {
                throw new SnmpException("Invalid AES privacy parameters.");
            }

            var iv = UsmKeys.BigEndian(boots).Concat(UsmKeys.BigEndian(time)).Concat(privParameters).ToArray();
            using var aes = Aes.Create();
            aes.Key = key.Take(16).ToArray();
            var result = new byte[data.Length];
            var feedback = iv;
            for (var offset = 0; offset < data.Length; offset += 16)
            {
                var stream = aes.EncryptEcb(feedback, PaddingMode.None);
                var blockLength = Math.Min(16, data.Length - offset);
                for (var i = 0; i < blockLength; i++)
                {
                    result[offset + i] = (byte)(data[offset + i] ^ stream[i]);
                }

                feedback = (encrypt ? result : data).Skip(offset).Take(16).ToArray();
            }

            return result;
        }
    }

    /// <summary>CBC-DES (RFC 3414 §8).</summary>
    public sealed class DESPrivacyProvider : IPrivacyProvider
    {
        private int _salt = RandomNumberGenerator.GetInt32(int.MaxValue);

        public DESPrivacyProvider(OctetString phrase, IAuthenticationProvider auth)
        {
            AuthenticationProvider = auth;
            Phrase = phrase;
        }

        internal IAuthenticationProvider AuthenticationProvider { get; }
        internal OctetString Phrase { get; }

        internal byte[] Encrypt(byte[] key, int boots, byte[] data, out byte[] privParameters)
        {
            privParameters = UsmKeys.BigEndian(boots).Concat(UsmKeys.BigEndian(Interlocked.Increment(ref _salt))).ToArray();
            var padded = new byte[(data.Length + 7) / 8 * 8];
            data.CopyTo(padded, 0);
            using var des = DES.Create();
            des.Key = key.Take(8).ToArray();
            return des.EncryptCbc(padded, Iv(key, privParameters), PaddingMode.None);
        }

        internal static byte[] Decrypt(byte[] key, byte[] privParameters, byte[] data)
        {
            if (privParameters.Length != 8 || data.Length % 8 != 0)
            {
                throw new SnmpException("Invalid DES encrypted data.");
            }

            using var des = DES.Create();
            des.Key = key.Take(8).ToArray();
            return des.DecryptCbc(data, Iv(key, privParameters), PaddingMode.None);
        }

        // The IV is the pre-IV (bytes 8-15 of the localised key) XOR the salt.
        private static byte[] Iv(byte[] key, byte[] salt) => key.Skip(8).Take(8).Select((b, i) => (byte)(b ^ salt[i])).ToArray();
    }

    /// <summary>Not consulted: the parser handles only messages that need no user.</summary>
    public sealed class UserRegistry
    {
    }

    /// <summary>Password-to-key (RFC 3414 A.2) and localisation (§2.6) for one hash, cached per engine.</summary>
    internal sealed class UsmKeys
    {
        private readonly byte[] _password;
        private readonly bool _sha1;
        private readonly ConcurrentDictionary<string, byte[]> _localized = new ConcurrentDictionary<string, byte[]>();

        internal UsmKeys(OctetString phrase, bool sha1)
        {
            _password = phrase?.GetRaw() ?? new byte[0];
            _sha1 = sha1;
        }

        /// <summary>The localised key derived from this provider's password.</summary>
        internal byte[] AuthKey(byte[] engineId) => Localize(_password, engineId);

        /// <summary>A localised key derived from another password with this provider's hash.</summary>
        internal byte[] Localize(byte[] password, byte[] engineId)
        {
            if (password.Length == 0)
            {
                throw new SnmpException("An SNMPv3 password is empty.");
            }

            var cacheKey = Convert.ToBase64String(password) + ":" + Convert.ToBase64String(engineId);
            return _localized.GetOrAdd(cacheKey, _ =>
            {
                var ku = PasswordToKey(password);
                return Hash(ku.Concat(engineId).Concat(ku).ToArray());
            });
        }

        private byte[] PasswordToKey(byte[] password)
        {
            var buffer = new byte[1048576];
            for (var i = 0; i < buffer.Length; i++)
            {
                buffer[i] = password[i % password.Length];
            }

            return Hash(buffer);
        }

        private byte[] Hash(byte[] data) => _sha1 ? SHA1.HashData(data) : MD5.HashData(data);

        /// <summary>The first 12 bytes of the HMAC over the whole message (RFC 3414 §6.3, §7.3).</summary>
        internal byte[] Digest(byte[] engineId, byte[] message)
        {
            var key = AuthKey(engineId);
            var mac = _sha1 ? HMACSHA1.HashData(key, message) : HMACMD5.HashData(key, message);
            return mac.Take(12).ToArray();
        }

        internal static byte[] BigEndian(int value) =>
            new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
    }
}
