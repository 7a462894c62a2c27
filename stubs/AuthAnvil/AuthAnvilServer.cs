// Stand-in for the AuthAnvil password server (third-party): organisations, users and password records kept in memory, served over HTTP (basicHttpBinding) on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;

namespace AuthAnvil
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class AuthAnvilServer : IAAPSService, IDisposable
    {
        public const string ContractNamespace = "http://tempuri.org/";

        private class Organization
        {
            public int Id;
            public string Name;
            public string CertificateThumbprint;
        }

        private class User
        {
            public int OrganizationId;
            public string Name;
            public string Password;
        }

        private class Record
        {
            public Guid Id;
            public int OrganizationId;
            public string VaultName;
            public string PasswordName;
            public string Domain;
            public string UserName;
            public string Password;
            public string Owner;      // null for a public record
            public string VaultKey;   // a private record's key
        }

        private readonly object sync = new object();
        private readonly List<Organization> organizations = new List<Organization>();
        private readonly List<User> users = new List<User>();
        private readonly List<Record> records = new List<Record>();
        private readonly Dictionary<string, User> sessions = new Dictionary<string, User>();
        private ServiceHost host;

        public int AddOrganization(string name, string certificateThumbprint)
        {
            lock (sync)
            {
                var organization = new Organization { Id = organizations.Count + 1, Name = name, CertificateThumbprint = certificateThumbprint };
                organizations.Add(organization);
                return organization.Id;
            }
        }

        public void AddUser(int organizationId, string userName, string password)
        {
            lock (sync)
            {
                users.Add(new User { OrganizationId = organizationId, Name = userName, Password = password });
            }
        }

        public Guid AddPassword(int organizationId, string vaultName, string passwordName, string domain, string userName, string password)
        {
            return Add(new Record { OrganizationId = organizationId, VaultName = vaultName, PasswordName = passwordName, Domain = domain, UserName = userName, Password = password });
        }

        // a record in the private vault of a user, readable by that user with the vault's key
        public Guid AddPrivatePassword(int organizationId, string owner, string vaultKey, string passwordName, string domain, string userName, string password)
        {
            return Add(new Record { OrganizationId = organizationId, VaultName = owner, PasswordName = passwordName, Domain = domain, UserName = userName, Password = password, Owner = owner, VaultKey = vaultKey });
        }

        private Guid Add(Record record)
        {
            record.Id = Guid.NewGuid();
            lock (sync)
            {
                records.Add(record);
            }
            return record.Id;
        }

        public int SessionCount
        {
            get { lock (sync) { return sessions.Count; } }
        }

        // serves the contract at http://127.0.0.1:<port>/AAPSService.svc, the URL returned
        public string Start(int port)
        {
            string url = "http://127.0.0.1:" + port + "/AAPSService.svc";
            host = new ServiceHost(this, new Uri(url));
            host.AddServiceEndpoint(typeof(IAAPSService), new BasicHttpBinding(), "");
            host.Open();
            return url;
        }

        public void Dispose()
        {
            if (host != null)
            {
                try { host.Close(TimeSpan.FromSeconds(5)); } catch (Exception) { host.Abort(); }
                host = null;
            }
        }

        public string Logon2(ref string errorMessage, string userName, int organizationId, string password)
        {
            errorMessage = string.Empty;
            lock (sync)
            {
                User user = users.FirstOrDefault(u => u.OrganizationId == organizationId && string.Equals(u.Name, userName, StringComparison.OrdinalIgnoreCase));
                if (user == null || user.Password != password)
                {
                    errorMessage = "Invalid organization, user name or password.";
                    return null;
                }
                string token = Guid.NewGuid().ToString("N");
                sessions[token] = user;
                return token;
            }
        }

        public bool Logout(ref string errorMessage, ref bool result, string sessionToken)
        {
            errorMessage = string.Empty;
            lock (sync)
            {
                result = sessionToken != null && sessions.Remove(sessionToken);
            }
            if (!result)
            {
                errorMessage = "Invalid session.";
            }
            return result;
        }

        public ThirdPartyPasswordRecord[] GetPasswordListGuid(ref string errorMessage, ref bool result, string sessionToken, string thumbprint)
        {
            lock (sync)
            {
                User user = Check(ref errorMessage, ref result, sessionToken, thumbprint);
                if (user == null)
                {
                    return new ThirdPartyPasswordRecord[0];
                }
                return records.Where(r => IsVisible(r, user))
                    .Select(r => new ThirdPartyPasswordRecord { vaultName = r.VaultName, passwordName = r.PasswordName, privatePass = r.Owner != null, passwordGuid = r.Id })
                    .ToArray();
            }
        }

        public ThirdPartyAccessRecord GetPasswordGuid(ref string errorMessage, ref bool result, string sessionToken, string thumbprint, Guid passwordGuid)
        {
            lock (sync)
            {
                User user = Check(ref errorMessage, ref result, sessionToken, thumbprint);
                if (user == null)
                {
                    return null;
                }
                Record record = records.FirstOrDefault(r => r.Id == passwordGuid && IsVisible(r, user));
                if (record == null)
                {
                    return Fail(ref errorMessage, ref result, "Password not found.");
                }
                if (record.Owner != null)
                {
                    return Fail(ref errorMessage, ref result, "This password is in a private vault: its vault key is required.");
                }
                return ToAccessRecord(record);
            }
        }

        // a private record read with its vault's key; nothing (and no error) for a public record
        public ThirdPartyAccessRecord GetPrivatePasswordGuid(ref string errorMessage, ref bool result, string sessionToken, string thumbprint, Guid passwordGuid, string vaultKey)
        {
            lock (sync)
            {
                User user = Check(ref errorMessage, ref result, sessionToken, thumbprint);
                if (user == null)
                {
                    return null;
                }
                Record record = records.FirstOrDefault(r => r.Id == passwordGuid && IsVisible(r, user));
                if (record == null)
                {
                    return Fail(ref errorMessage, ref result, "Password not found.");
                }
                if (record.Owner == null)
                {
                    result = false;
                    return null;
                }
                if (record.VaultKey != vaultKey)
                {
                    return Fail(ref errorMessage, ref result, "Invalid vault key.");
                }
                return ToAccessRecord(record);
            }
        }

        private User Check(ref string errorMessage, ref bool result, string sessionToken, string thumbprint)
        {
            errorMessage = string.Empty;
            result = false;
            User user;
            if (sessionToken == null || !sessions.TryGetValue(sessionToken, out user))
            {
                errorMessage = "Invalid session.";
                return null;
            }
            Organization organization = organizations.First(o => o.Id == user.OrganizationId);
            if (!string.Equals(organization.CertificateThumbprint, thumbprint, StringComparison.OrdinalIgnoreCase))
            {
                errorMessage = "The client certificate is not registered for this organization.";
                return null;
            }
            result = true;
            return user;
        }

        private static bool IsVisible(Record record, User user)
        {
            return record.OrganizationId == user.OrganizationId
                && (record.Owner == null || string.Equals(record.Owner, user.Name, StringComparison.OrdinalIgnoreCase));
        }

        private static ThirdPartyAccessRecord Fail(ref string errorMessage, ref bool result, string message)
        {
            errorMessage = message;
            result = false;
            return null;
        }

        private static ThirdPartyAccessRecord ToAccessRecord(Record record)
        {
            return new ThirdPartyAccessRecord { domainName = record.Domain, username = record.UserName, password = record.Password, passwordGuid = record.Id, passwordName = record.PasswordName };
        }
    }
}
