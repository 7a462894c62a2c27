// Stands in for MonoMac.Security.SecRecord, SecKind and SecStatusCode: a keychain item's class and attributes, and the keychain's answers.
using System;
using MonoMac.Foundation;

namespace MonoMac.Security
{
	public enum SecKind
	{
		GenericPassword,
		InternetPassword,
	}

	public enum SecStatusCode
	{
		Success = 0,
		DuplicateItem = -25299,
		ItemNotFound = -25300,
	}

	public class SecRecord
	{
		public SecRecord (SecKind secKind)
		{
			Kind = secKind;
		}

		internal SecKind Kind { get; private set; }

		public string Label { get; set; }

		public string Service { get; set; }

		public string Server { get; set; }

		public string Account { get; set; }

		public string Comment { get; set; }

		public string ApplicationLabel { get; set; }

		public NSData ValueData { get; set; }

		internal SecRecord Copy ()
		{
			var copy = (SecRecord) MemberwiseClone ();
			if (ValueData != null)
				copy.ValueData = new NSData (ValueData.ToArray ());
			return copy;
		}

		// Every attribute that the query sets is equal in this record.
		internal bool Matches (SecRecord query)
		{
			return Kind == query.Kind
				&& Same (query.Label, Label) && Same (query.Service, Service) && Same (query.Server, Server)
				&& Same (query.Account, Account) && Same (query.Comment, Comment) && Same (query.ApplicationLabel, ApplicationLabel);
		}

		// The attributes that identify an item of its class in the keychain.
		internal bool SameItem (SecRecord other)
		{
			if (Kind != other.Kind)
				return false;
			if (Kind == SecKind.GenericPassword)
				return (Service ?? "") == (other.Service ?? "") && (Account ?? "") == (other.Account ?? "");
			// Here only server and account identify an internet password; the keychain also
			// compares protocol, port, path, security domain and authentication type.
			return (Server ?? "") == (other.Server ?? "") && (Account ?? "") == (other.Account ?? "");
		}

		internal void UpdateFrom (SecRecord attributes)
		{
			Label = attributes.Label ?? Label;
			Service = attributes.Service ?? Service;
			Server = attributes.Server ?? Server;
			Account = attributes.Account ?? Account;
			Comment = attributes.Comment ?? Comment;
			ApplicationLabel = attributes.ApplicationLabel ?? ApplicationLabel;
			if (attributes.ValueData != null)
				ValueData = new NSData (attributes.ValueData.ToArray ());
		}

		static bool Same (string wanted, string value)
		{
			return wanted == null || wanted == value;
		}
	}
}
