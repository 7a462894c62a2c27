/*
 * Performs a digest challenge and response over an established Session. The first message carries
 * only the username and service URI; the server's reply must have header status 1 and the digest
 * auth type, and its payload supplies realm, nonce and qop. The second message repeats username
 * and service and adds a fixed nc, a random 32-character cnonce and an MD5-based response; a final
 * header status of 0 means success. Every read and write blocks on the session's KVM stream.
 */
using System.Security;
using System.Security.Cryptography;
using System.Text;

namespace Daldevel.AMT
{
    public class DigestAuthenticator : IAuthenticator
    {
        #region Fields

        private const string AUTH_DIGEST_METHOD = "POST";
        private const string AUTH_DIGEST_SERVICE_URI = "/RedirectionService";

        internal const byte AUTH_TYPE_DIGEST2 = 4;

        private readonly string nc;
        private readonly SecureString password;

        private readonly Session session;
        private readonly string username;

        #endregion

        public DigestAuthenticator(Session session, string username, SecureString password)
        {
            this.session = session;
            this.username = username;
            this.password = password;

            // Fixed value used both in the hashed string and in the NC field, so the two always
            // agree.
            nc = "00000002";
        }

        #region Properties

        public string Method => "Digest v2";

        #endregion

        #region Public methods

        /// <summary>
        /// Two lowercase hex digits per byte, e.g. {0x0A, 0xFF} gives "0aff"; a 16-byte MD5 hash
        /// becomes 32 characters, exactly MAX_LENGTH_RESPONSE_DIGEST.
        /// </summary>
        public static string ByteArrayToString(byte[] signedBytes)
        {
            var sb = new StringBuilder(signedBytes.Length * 2);

            foreach (var b in signedBytes)
            {
                sb.AppendFormat("{0:x2}", b);
            }

            return sb.ToString();
        }

        #endregion

        #region IAuthenticator implementation

        public bool Authenticate()
        {
            var digest2Model = new Digest2AuthenticationModel();
            digest2Model.AuthenticationModel.AuthType = AUTH_TYPE_DIGEST2;
            digest2Model.Username = username;
            digest2Model.Service = AUTH_DIGEST_SERVICE_URI;
            
            session.KvmSend(digest2Model.ToByteArray());
            
            var authenticationModelBytes = session.KvmRead(AuthenticationModel.Length);
            digest2Model.AuthenticationModel = AuthenticationModel.FromByteArray(authenticationModelBytes);
            
            // Status 1 marks the challenge; any other status or auth type returns false, and
            // AmtProxy then tries the next method.
            if (digest2Model.AuthenticationModel.Header.Status != 1 || digest2Model.AuthenticationModel.AuthType != AUTH_TYPE_DIGEST2)
                return false;

            var relevantDataBytes = session.KvmRead(digest2Model.AuthenticationModel.DataLength);

            // A fresh model, so the reply carries the server's realm, nonce and qop rather than
            // the empty first-message fields.
            var replyDigest2 = new Digest2AuthenticationModel();
            replyDigest2.AuthenticationModel.AuthType = AUTH_TYPE_DIGEST2;
            replyDigest2.Username = username;
            replyDigest2.Service = AUTH_DIGEST_SERVICE_URI;

            if (!ParseAuthenticationInformation(replyDigest2, relevantDataBytes))
                return false;

            var cnonce = GenerateCNonce();

            // response = MD5(hash1:nonce:nc:cnonce:qop:hash2), with hash1 =
            // MD5(username:realm:password) and hash2 = MD5(POST:/RedirectionService), each written
            // as lowercase hex.
            var hash1 = CalculateMd5Hash($"{username}:{replyDigest2.Realm}:{password.ToStringValue()}");
            var hash2 = CalculateMd5Hash($"{AUTH_DIGEST_METHOD}:{AUTH_DIGEST_SERVICE_URI}");

            var response = CalculateMd5Hash($"{hash1}:{replyDigest2.Nonce}:{nc}:{cnonce}:{replyDigest2.Qop}:{hash2}");

            replyDigest2.NC = nc;
            replyDigest2.CNonce = cnonce;
            replyDigest2.Response = response;

            session.KvmSend(replyDigest2.ToByteArray());

            // Reads only the 9-byte fixed part of the final reply; Status 0 means the server
            // accepted the response.
            var finalResponse = AuthenticationModel.FromByteArray(session.KvmRead(AuthenticationModel.Length));

            return finalResponse.Header.Status == 0;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Encoding.ASCII turns characters outside ASCII into '?', so such characters in the
        /// username, realm or password are hashed as '?'.
        /// </summary>
        private static string CalculateMd5Hash(string input)
        {
            var inputBytes = Encoding.ASCII.GetBytes(input);

            var md5 = MD5.Create();
            md5.Initialize();

            var hash = md5.ComputeHash(inputBytes);
            md5.Dispose();

            return ByteArrayToString(hash);
        }

        /// <summary>
        /// Builds 32 characters from one random byte each: the byte modulo 17 gives 0 to 16; 0-9
        /// map to digits, 10-15 to 'a'-'f', and 16 to 'f'. Example: byte 200 gives 200 % 17 = 13,
        /// so 'd'.
        /// </summary>
        private static string GenerateCNonce()
        {
            const int iNonceSize = 32;

            var sNonce = new char[iNonceSize];

            using (var rng = RandomNumberGenerator.Create())
            {
                var buffer = new byte[1];

                for (var i = 0; i < iNonceSize; i++)
                {
                    rng.GetBytes(buffer);
                    var digit = buffer[0] % 17;
                    switch (digit)
                    {
                        case 0:
                        case 1:
                        case 2:
                        case 3:
                        case 4:
                        case 5:
                        case 6:
                        case 7:
                        case 8:
                        case 9:
                            sNonce[i] = (char)('0' + digit);
                            break;

                        case 10:
                        case 11:
                        case 12:
                        case 13:
                        case 14:
                        case 15:
                            sNonce[i] = (char)('a' + (digit - 10));
                            break;

                        default:
                            sNonce[i] = 'f';
                            break;
                    }
                }
            }

            return new string(sNonce);
        }

        /// <summary>
        /// Reads three length-prefixed UTF-8 fields in the order realm, nonce, qop. A payload
        /// shorter than its length bytes claim throws, which AmtProxy.Authenticate catches;
        /// otherwise it always returns true.
        /// </summary>
        private static bool ParseAuthenticationInformation(Digest2AuthenticationModel model, byte[] data)
        {
            var offset = 0;

            // realm:
            var realmLength = data[offset++];
            model.Realm = Encoding.UTF8.GetString(data, offset, realmLength);
            offset += realmLength;

            // nonce:
            var nonceLength = data[offset++];
            model.Nonce = Encoding.UTF8.GetString(data, offset, nonceLength);
            offset += nonceLength;

            // qop
            var qopLength = data[offset++];
            model.Qop = Encoding.UTF8.GetString(data, offset, qopLength);

            return true;
        }

        #endregion
    }
}
