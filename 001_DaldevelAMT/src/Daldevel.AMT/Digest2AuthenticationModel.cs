/*
 * Builds the digest authentication message: an AuthenticationModel prefix followed by eight
 * fields, each one length byte plus that many UTF-8 bytes, in the fixed order username, realm,
 * nonce, service, cnonce, nc, response, qop. Each string setter stores the encoded bytes and a
 * length capped at that field's maximum, so an over-long value is cut when serialized. ToByteArray
 * fills the prefix's DataLength from DynamicLength before copying it, so the prefix announces
 * exactly the payload that follows. DigestAuthenticator fills one instance per round trip and
 * serializes it.
 */
using System;
using System.Text;

namespace Daldevel.AMT
{
    internal class Digest2AuthenticationModel
    {
        #region Constants

        /// <summary>
        /// Caps per field in bytes; each fits in the single length byte written before its field.
        /// </summary>
        private const int MAX_LENGTH_CNONCE_DIGEST = 32;
        private const int MAX_LENGTH_NC_DIGEST = 32;
        private const int MAX_LENGTH_NONCE_DIGEST = 32;
        private const int MAX_LENGTH_QOP_DIGEST = 8;
        private const int MAX_LENGTH_REALM_DIGEST = 64;
        private const int MAX_LENGTH_RESPONSE_DIGEST = 32;
        private const int MAX_LENGTH_SERVICE_DIGEST = 32;
        private const int MAX_LENGTH_USER_NAME_DIGEST = 32;

        #endregion

        #region Fields

        /// <summary>
        /// Encoded values; a field never set stays null with length 0 and is written as a lone zero
        /// length byte.
        /// </summary>
        private byte[] cnonce;
        private byte[] nc;
        private byte[] nonce;
        private byte[] qop;
        private byte[] realm;
        private byte[] response;
        private byte[] service;
        private byte[] username;

        #endregion

        #region Constructors

        public Digest2AuthenticationModel()
        {
            AuthenticationModel = new AuthenticationModel();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Fixed prefix only; ToByteArray adds DynamicLength for the payload.
        /// </summary>
        public static int Length => AuthenticationModel.Length;

        public AuthenticationModel AuthenticationModel { get; set; }

        public string CNonce
        {
            get
            {
                return Encoding.UTF8.GetString(cnonce);
            }

            set
            {
                cnonce = Encoding.UTF8.GetBytes(value);
                // Example: a 40-byte value keeps all 40 bytes in cnonce, but CNonceLength becomes
                // 32, so ToByteArray copies only the first 32.
                CNonceLength = Math.Min(cnonce.Length, MAX_LENGTH_CNONCE_DIGEST);
            }
        }

        public int CNonceLength { get; private set; }

        /// <summary>
        /// One length byte for each of the 8 fields plus the capped field lengths. Example:
        /// username "admin" (5) and service "/RedirectionService" (19) with nothing else set gives
        /// 8 + 5 + 19 = 32.
        /// </summary>
        public int DynamicLength
        {
            get
            {
                var dynamicLength = 8;
                dynamicLength += UsernameLength + RealmLength + NonceLength + ServiceLength + CNonceLength + NCLength + ResponseLength + QopLength;
                return dynamicLength;
            }
        }

        public string NC
        {
            get
            {
                return Encoding.UTF8.GetString(nc);
            }

            set
            {
                nc = Encoding.UTF8.GetBytes(value);
                NCLength = Math.Min(nc.Length, MAX_LENGTH_NC_DIGEST);
            }
        }

        public int NCLength { get; private set; }

        public string Nonce
        {
            get
            {
                return Encoding.UTF8.GetString(nonce);
            }

            set
            {
                nonce = Encoding.UTF8.GetBytes(value);
                NonceLength = Math.Min(nonce.Length, MAX_LENGTH_NONCE_DIGEST);
            }
        }

        public int NonceLength { get; private set; }

        public string Qop
        {
            get
            {
                return Encoding.UTF8.GetString(qop);
            }

            set
            {
                qop = Encoding.UTF8.GetBytes(value);
                QopLength = Math.Min(qop.Length, MAX_LENGTH_QOP_DIGEST);
            }
        }

        public int QopLength { get; private set; }

        public string Realm
        {
            get
            {
                return Encoding.UTF8.GetString(realm);
            }

            set
            {
                realm = Encoding.UTF8.GetBytes(value);
                // Realm has the widest cap, 64 bytes; the other fields allow 32, or 8 for qop.
                RealmLength = Math.Min(realm.Length, MAX_LENGTH_REALM_DIGEST);
            }
        }

        public int RealmLength { get; private set; }

        public string Response
        {
            get
            {
                return Encoding.UTF8.GetString(response);
            }

            set
            {
                response = Encoding.UTF8.GetBytes(value);
                ResponseLength = Math.Min(response.Length, MAX_LENGTH_RESPONSE_DIGEST);
            }
        }

        public int ResponseLength { get; private set; }

        public string Service
        {
            get
            {
                return Encoding.UTF8.GetString(service);
            }

            set
            {
                service = Encoding.UTF8.GetBytes(value);
                ServiceLength = Math.Min(service.Length, MAX_LENGTH_SERVICE_DIGEST);
            }
        }

        public int ServiceLength { get; private set; }

        public string Username
        {
            get
            {
                return Encoding.UTF8.GetString(username);
            }

            set
            {
                username = Encoding.UTF8.GetBytes(value);
                UsernameLength = Math.Min(username.Length, MAX_LENGTH_USER_NAME_DIGEST);
            }
        }

        public int UsernameLength { get; private set; }

        #endregion

        #region Public methods

        /// <summary>
        /// Writes the prefix, then each field as length byte plus bytes. With the 32-byte
        /// DynamicLength example, the array is 9 + 32 = 41 bytes and the prefix's DataLength is 32.
        /// </summary>
        public byte[] ToByteArray()
        {
            var bytes = new byte[Length + DynamicLength];
            var offset = 0;

            // Must precede serializing the prefix; it also leaves DataLength set on this
            // AuthenticationModel instance.
            AuthenticationModel.DataLength = DynamicLength;
            Array.Copy(AuthenticationModel.ToByteArray(), bytes, AuthenticationModel.Length);
            offset += AuthenticationModel.Length;
            
            bytes[offset++] = (byte) UsernameLength;
            // A zero-length field writes only its length byte, so unset (null) fields never reach
            // Array.Copy.
            if (UsernameLength > 0)
            {
                Array.Copy(username, 0, bytes, offset, UsernameLength);
                offset += UsernameLength;
            }

            bytes[offset++] = (byte) RealmLength;
            if (RealmLength > 0)
            {
                Array.Copy(realm, 0, bytes, offset, RealmLength);
                offset += RealmLength;
            }

            bytes[offset++] = (byte) NonceLength;
            if (NonceLength > 0)
            {
                Array.Copy(nonce, 0, bytes, offset, NonceLength);
                offset += NonceLength;
            }

            bytes[offset++] = (byte) ServiceLength;
            if (ServiceLength > 0)
            {
                Array.Copy(service, 0, bytes, offset, ServiceLength);
                offset += ServiceLength;
            }

            bytes[offset++] = (byte) CNonceLength;
            if (CNonceLength > 0)
            {
                Array.Copy(cnonce, 0, bytes, offset, CNonceLength);
                offset += CNonceLength;
            }

            bytes[offset++] = (byte) NCLength;
            if (NCLength > 0)
            {
                Array.Copy(nc, 0, bytes, offset, NCLength);
                offset += NCLength;
            }

            bytes[offset++] = (byte) ResponseLength;
            if (ResponseLength > 0)
            {
                Array.Copy(response, 0, bytes, offset, ResponseLength);
                offset += ResponseLength;
            }

            // Last field, so offset is not advanced after it.
            bytes[offset++] = (byte) QopLength;
            if (QopLength > 0)
            {
                Array.Copy(qop, 0, bytes, offset, QopLength);
            }

            return bytes;
        }

        #endregion
    }
}
