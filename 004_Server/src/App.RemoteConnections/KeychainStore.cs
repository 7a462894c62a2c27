/*
 * Stores, lists, looks up and deletes named passwords in the macOS keychain, and separately
 * fetches connection credentials from a password server. KeychainStore does the keychain work: a
 * lookup tries a generic-password record matched by label first, then an internet-password record
 * matched by server, so entries in either form are found. Saving deletes any internet-form record
 * for the name, then adds or updates the generic form, so repeated saves leave one generic record.
 * KeychainCredentialProvider passes its store calls straight to KeychainStore and gets credentials
 * through a provider object that is disposed after each request.
 */
using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business;
using MonoMac.Foundation;
using MonoMac.Security;

namespace App.RemoteConnections
{
	internal static class KeychainStore
	{
		/// <summary>
		/// Key for reading each entry's label from the attribute dictionaries in GetAllPasswords;
		/// an entry with no string under this key is left out of the list.
		/// </summary>
		private static readonly NSString labelKey=new NSString(LocalizedStrings.GetString(545086));

		public static void RemovePassword(string name)
		{
			SecRecord query;
			// The out query is not used here; only the matched record is removed.
			SecRecord record=FindRecord(name,out query);
			if(record!=null)
			{
				MonoMac.Security.SecKeyChain.Remove(record);
			}
		}

		public static PasswordEntry[] GetAllPasswords()
		{
			// Attributes come from a native helper rather than a SecKeyChain query; when it yields
			// null the method returns an empty array.
			NSArray all=NativeBindings.KeychainHelper.AllPasswordsAttributes;
			var list=new List<KeychainPasswordEntry>();
			if(all!=null)
			{
				NSDictionary[] array=NSArray.ArrayFromHandle<NSDictionary>(all.Handle);
				foreach(NSDictionary element in array)
				{
					NSString name=element.ValueForKey(labelKey)as NSString;
					if(name!=null)
					{
						list.Add(new KeychainPasswordEntry
						{
							Name=name.ToString()
						});
					}
				}
			}
			// string.Compare with no options is culture-aware and case-sensitive, so callers get a
			// stable alphabetical listing.
			list.Sort((first,second)=>string.Compare(first.Name,second.Name));
			return list.ToArray();
		}

		public static bool TryGetPassword(string name,out string userName,out string password)
		{
			SecRecord query;
			SecRecord record=FindRecord(name,out query);
			// Neither form matched: both outputs are empty strings, unlike the found-but-no-data
			// case below, where the password is null.
			if(record==null)
			{
				userName=string.Empty;
				password=string.Empty;
				return false;
			}
			userName=record.Account;
			if(record.ValueData!=null)
			{
				try
				{
					// If decoding throws, the error is logged and the password is null, but the
					// method still returns true because the record exists.
					password=NSString.FromData(record.ValueData,NSStringEncoding.UTF8).ToString();
				}
				catch(Exception ex)
				{
					password=null;
					AppContext.ExceptionLogger.Log(ex,true);
				}
			}
			else
			{
				password=null;
			}
			return true;
		}

		public static bool ContainsPassword(string name)
		{
			return NativeBindings.KeychainHelper.ContainsPassword(name);
		}

		public static bool SavePassword(string name,string userName,string password,string comment,CredentialNativeTypes.CRED_PERSIST persist,CredentialNativeTypes.CRED_TYPE type)
		{
			// Removing the internet form first means a later FindRecord(name, out query) matches
			// the generic record on its first attempt.
			SecRecord query=CreateInternetQuery(name);
			SecRecord record=FindRecord(query);
			if(record!=null)
			{
				MonoMac.Security.SecKeyChain.Remove(record);
			}
			query=CreateGenericQuery(name);
			record=FindRecord(query);
			if(record==null)
			{
				record=new SecRecord(SecKind.GenericPassword)
				{
					ApplicationLabel=ApplicationInfo.ApplicationIds.ApplicationLabel,
					Label=name,
					Service=name,
					Account=userName??string.Empty,
					Comment=comment,
					ValueData=NSData.FromString(password)
				};
				// Returns false for any status other than Success; no exception is raised.
				return MonoMac.Security.SecKeyChain.Add(record)==SecStatusCode.Success;
			}
			record.Account=userName??string.Empty;
			record.ValueData=NSData.FromString(password);
			// Only the account and password data change on an existing record; its comment and
			// label keep their old values.
			return MonoMac.Security.SecKeyChain.Update(query,record)==SecStatusCode.Success;
		}

		private static SecRecord FindRecord(SecRecord query)
		{
			SecStatusCode res;
			// Every non-success status, including not found, becomes null, so callers treat errors
			// and absence the same way.
			SecRecord rec=MonoMac.Security.SecKeyChain.QueryAsRecord(query,out res);
			if(res==SecStatusCode.Success)
			{
				return rec;
			}
			return null;
		}

		/// <summary>
		/// Returns the generic match if there is one, else the internet match or null; query is
		/// left as the last query tried, the internet one when neither matched.
		/// </summary>
		private static SecRecord FindRecord(string name,out SecRecord query)
		{
			query=CreateGenericQuery(name);
			SecRecord rec=FindRecord(query);
			if(rec!=null)
			{
				return rec;
			}
			query=CreateInternetQuery(name);
			return FindRecord(query);
		}

		private static SecRecord CreateGenericQuery(string name)
		{
			return new SecRecord(SecKind.GenericPassword)
			{
				Label=name
			};
		}

		private static SecRecord CreateInternetQuery(string name)
		{
			return new SecRecord(SecKind.InternetPassword)
			{
				ApplicationLabel=ApplicationInfo.ApplicationIds.ApplicationLabel,
				Server=name,
				Account=string.Empty
			};
		}

		/// <summary>
		/// Carries only the keychain label; GetAllPasswords sets nothing else.
		/// </summary>
		private class KeychainPasswordEntry:PasswordEntry
		{
			private string name;

			public string Name
			{
				get
				{
					return name;
				}
				set
				{
					name=value;
				}
			}
		}
	}
}
namespace App.RemoteConnections
{
	public class KeychainCredentialProvider:ICredentialStore,ICredentialResolver
	{
		private class ResolvedCredential:IResolvedCredential
		{
			private string domain;
			private string password;
			private bool result;
			private string userName;

			public string Domain
			{
				get
				{
					return domain;
				}
				set
				{
					domain=value;
				}
			}

			public string Password
			{
				get
				{
					return password;
				}
				set
				{
					password=value;
				}
			}

			public bool Result
			{
				get
				{
					return result;
				}
				set
				{
					result=value;
				}
			}

			public string UserName
			{
				get
				{
					return userName;
				}
				set
				{
					userName=value;
				}
			}
		}

		public string DisplayName
		{
			get
			{
				return LocalizedStrings.GetString(545095);
			}
		}

		public void RemovePassword(string name)
		{
			KeychainStore.RemovePassword(name);
		}

		public PasswordEntry[] GetAllPasswords()
		{
			return KeychainStore.GetAllPasswords();
		}

		public bool TryGetPassword(string name,out string userName,out string password)
		{
			return KeychainStore.TryGetPassword(name,out userName,out password);
		}

		public IResolvedCredential GetCredentials(CredentialsConnection connection)
		{
			// Result stays false on every early return and becomes true only after domain, user
			// name and password are copied.
			var resolved=new ResolvedCredential
			{
				Result=false
			};
			// The using block disposes the provider on every path, including the early returns.
			using(AuthAnvilPasswordProvider provider=new AuthAnvilPasswordProvider(connection))
			{
				if(!provider.IsLoggedOn)
				{
					return resolved;
				}
				// A missing GUID is resolved once by opening the connection and is written back to
				// the connection, so later calls skip this step.
				if(string.IsNullOrEmpty(connection.AuthAnvilPasswordServerPasswordGuid))
				{
					connection.AuthAnvilPasswordServerPasswordGuid=ResolvePasswordGuid(connection);
					if(string.IsNullOrEmpty(connection.AuthAnvilPasswordServerPasswordGuid))
					{
						return resolved;
					}
				}
				StoredCredential credential=null;
				if(!string.IsNullOrEmpty(connection.AuthAnvilPasswordServerPasswordGuid))
				{
					// An invalid GUID string makes the Guid constructor throw, and nothing here
					// catches it.
					Guid guid=new Guid(connection.AuthAnvilPasswordServerPasswordGuid);
					credential=provider.FindCredential(guid,connection.AuthAnvilPasswordServerPrivateVaultKey);
				}
				if(credential==null)
				{
					// The user is notified only in this case; the other failures return without a
					// message.
					AppContext.UserNotifier.Notify(ConnectionErrorMessages.CredentialNotFound,false);
					return resolved;
				}
				resolved.Domain=credential.Domain;
				resolved.UserName=credential.UserName;
				resolved.Password=credential.Password;
			}
			resolved.Result=true;
			return resolved;
		}

		public bool ContainsPassword(string name)
		{
			return KeychainStore.ContainsPassword(name);
		}
        
		public bool SavePassword(string name,string userName,string password,string comment,CredentialNativeTypes.CRED_PERSIST persist,CredentialNativeTypes.CRED_TYPE type)
		{
			return KeychainStore.SavePassword(name,userName,password,comment,persist,type);
		}

		private string ResolvePasswordGuid(CredentialsConnection connection)
		{
			// Yields null when the connection does not open or the dynamic parameter reports no
			// result.
			ConnectionState state=AppContext.UserNotifier.OpenConnection(connection);
			if(!state.IsConnected)
			{
				return null;
			}
			if(state.CredentialDynamicParameter.Result)
			{
				return state.CredentialDynamicParameter.Value;
			}
			return null;
		}
	}
}
