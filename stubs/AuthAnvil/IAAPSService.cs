// Stand-in for the AuthAnvil password server (third-party): the service contract it serves, as its clients call it.
using System;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace AuthAnvil
{
    [DataContract(Name = "ThirdPartyPasswordRecord", Namespace = AuthAnvilServer.ContractNamespace)]
    public class ThirdPartyPasswordRecord
    {
        [DataMember] public string vaultName { get; set; }
        [DataMember] public string passwordName { get; set; }
        [DataMember] public bool privatePass { get; set; }
        [DataMember] public Guid passwordGuid { get; set; }
    }

    [DataContract(Name = "ThirdPartyAccessRecord", Namespace = AuthAnvilServer.ContractNamespace)]
    public class ThirdPartyAccessRecord
    {
        [DataMember] public string domainName { get; set; }
        [DataMember] public string username { get; set; }
        [DataMember] public string password { get; set; }
        [DataMember] public Guid passwordGuid { get; set; }
        [DataMember] public string passwordName { get; set; }
    }

    [ServiceContract(Name = "IAAPSService", Namespace = AuthAnvilServer.ContractNamespace)]
    public interface IAAPSService
    {
        [OperationContract]
        string Logon2(ref string errorMessage, string userName, int organizationId, string password);

        [OperationContract]
        bool Logout(ref string errorMessage, ref bool result, string sessionToken);

        [OperationContract]
        ThirdPartyPasswordRecord[] GetPasswordListGuid(ref string errorMessage, ref bool result, string sessionToken, string thumbprint);

        [OperationContract]
        ThirdPartyAccessRecord GetPasswordGuid(ref string errorMessage, ref bool result, string sessionToken, string thumbprint, Guid passwordGuid);

        [OperationContract]
        ThirdPartyAccessRecord GetPrivatePasswordGuid(ref string errorMessage, ref bool result, string sessionToken, string thumbprint, Guid passwordGuid, string vaultKey);
    }
}
