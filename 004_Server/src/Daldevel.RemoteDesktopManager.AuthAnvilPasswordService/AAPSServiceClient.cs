/*
 * Describes a SOAP password service for WCF: two data contracts for the records it returns, the
 * IAAPSService operation contract, and AAPSServiceClient. The client builds its binding in code
 * from the address and passes every call straight to the channel that ClientBase opens. The
 * records and the contract share one XML namespace, which has to match the service's for messages
 * to bind.
 */
namespace Daldevel.RemoteDesktopManager.AuthAnvilPasswordService {
	using System;
	using System.Runtime.Serialization;
	using System.ServiceModel;
	using System.ServiceModel.Channels;
	
	
	// The AuthAnvil password server's service contract and its client, as the service describes them.
	[DataContract(Name = "ThirdPartyPasswordRecord", Namespace = AAPSServiceClient.ContractNamespace)]
	public class ThirdPartyPasswordRecord {
		
		/// <summary>
		/// With no Name given, each DataMember travels under its property name, so these lower-case
		/// names are the service's element names, and renaming one breaks its mapping.
		/// </summary>
		[DataMember]
		public string vaultName { get; set; }
		
		[DataMember]
		public string passwordName { get; set; }
		
		[DataMember]
		public bool privatePass { get; set; }
		
		[DataMember]
		public Guid passwordGuid { get; set; }
	}
	
	[DataContract(Name = "ThirdPartyAccessRecord", Namespace = AAPSServiceClient.ContractNamespace)]
	public class ThirdPartyAccessRecord {
		
		[DataMember]
		public string domainName { get; set; }
		
		[DataMember]
		public string username { get; set; }
		
		[DataMember]
		public string password { get; set; }
		
		[DataMember]
		public Guid passwordGuid { get; set; }
		
		[DataMember]
		public string passwordName { get; set; }
	}
	
	/// <summary>
	/// Each operation's SOAP action is built from the namespace, this contract name and the method
	/// name (the namespace followed by IAAPSService/Logon2), so all three must stay as they are.
	/// </summary>
	[ServiceContract(Name = "IAAPSService", Namespace = AAPSServiceClient.ContractNamespace)]
	public interface IAAPSService {
		
		[OperationContract]
		string Logon2(ref string errorMessage, string userName, int organizationId, string password);
		
		/// <summary>
		/// ref parameters are sent and then written back from the reply, so errorMessage and result
		/// hold the service's values after the call.
		/// </summary>
		[OperationContract]
		bool Logout(ref string errorMessage, ref bool result, string sessionToken);
		
		[OperationContract]
		ThirdPartyPasswordRecord[] GetPasswordListGuid(ref string errorMessage, ref bool result, string sessionToken, string thumbprint);
		
		[OperationContract]
		ThirdPartyAccessRecord GetPasswordGuid(ref string errorMessage, ref bool result, string sessionToken, string thumbprint, Guid passwordGuid);
		
		[OperationContract]
		ThirdPartyAccessRecord GetPrivatePasswordGuid(ref string errorMessage, ref bool result, string sessionToken, string thumbprint, Guid passwordGuid, string vaultKey);
	}
	
	public class AAPSServiceClient : ClientBase<IAAPSService>, IAAPSService {
		
		public const string ContractNamespace = "http://tempuri.org/";
		
		/// <summary>
		/// The configuration name only becomes the binding's Name; the binding and the address are
		/// both given in code, so no endpoint is read from configuration.
		/// </summary>
		public AAPSServiceClient(string endpointConfigurationName, string remoteAddress)
			: base(CreateBinding(endpointConfigurationName, remoteAddress), new EndpointAddress(remoteAddress)) {
		}
		
		private static Binding CreateBinding(string endpointConfigurationName, string remoteAddress) {
			BasicHttpBinding binding = new BasicHttpBinding();
			binding.Name = endpointConfigurationName;
			// new Uri throws on a relative or malformed address. An https address gets transport
			// security, which needs a client certificate set through ClientCredentials before the
			// first call; http keeps BasicHttpBinding's default security mode, None.
			if (new Uri(remoteAddress).Scheme == Uri.UriSchemeHttps) {
				binding.Security.Mode = BasicHttpSecurityMode.Transport;
				binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Certificate;
			}
			return binding;
		}
		
		public string Logon2(ref string errorMessage, string userName, int organizationId, string password) {
			return base.Channel.Logon2(ref errorMessage, userName, organizationId, password);
		}
		
		public bool Logout(ref string errorMessage, ref bool result, string sessionToken) {
			return base.Channel.Logout(ref errorMessage, ref result, sessionToken);
		}
		
		public ThirdPartyPasswordRecord[] GetPasswordListGuid(ref string errorMessage, ref bool result, string sessionToken, string thumbprint) {
			return base.Channel.GetPasswordListGuid(ref errorMessage, ref result, sessionToken, thumbprint);
		}
		
		public ThirdPartyAccessRecord GetPasswordGuid(ref string errorMessage, ref bool result, string sessionToken, string thumbprint, Guid passwordGuid) {
			return base.Channel.GetPasswordGuid(ref errorMessage, ref result, sessionToken, thumbprint, passwordGuid);
		}
		
		public ThirdPartyAccessRecord GetPrivatePasswordGuid(ref string errorMessage, ref bool result, string sessionToken, string thumbprint, Guid passwordGuid, string vaultKey) {
			return base.Channel.GetPrivatePasswordGuid(ref errorMessage, ref result, sessionToken, thumbprint, passwordGuid, vaultKey);
		}
	}
}
