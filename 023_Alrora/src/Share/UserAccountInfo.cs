/*
 * Holds an account name and a stored password, and derives from them the domain and user parts,
 * the kind of account, and a credential check. The Account setter expands a leading dot to the
 * machine name and notifies both Account and FullAccountName. SetPassword stores the text
 * encrypted by Encryption.SymmetricEncryptData. PlainTextPassword decrypts it on every read.
 * ValidateCredentials uses IsLocalAccount to choose a machine or domain context, then checks User
 * together with the decrypted password.
 */
using System;
using System.DirectoryServices.AccountManagement;
using System.Runtime.Serialization;
using Alrora.Core;
using Alrora.Share.Logger;

namespace Alrora.Share
{
	[DataContract(IsReference = true)]
	public class UserAccountInfo : NotifyBase
	{
		/// <summary>
		/// The logger is named after the type's full name.
		/// </summary>
		private static readonly ILogger Log = LogManager.GetLogger($"{typeof(UserAccountInfo)}");

		public const string LocalSystemAccount = @"NT AUTHORITY\SYSTEM";

		public const string NetworkServiceAccount = @"NT AUTHORITY\NETWORK SERVICE";

		public const string AlroraDefaultAccount = @"__cxne_user__";

		public const string AlroraElevatedAccount = @"__cxne_elevuser__";

		private string _account;
		private string _password;

		[DataMember]
		public string Account
		{
			get => _account ?? string.Empty;
			set
			{
				// For example, ".\svc" on machine HOST becomes "HOST\svc" before the change check.
				if (value != null)
					if (value.StartsWith(@"."))
						value = Environment.MachineName + value.Remove(0, 1);

				if (_account != value)
				{
					_account = value;

					RaisePropertyChanged(nameof(Account));
					// FullAccountName is built from Account, so bindings to it are refreshed as
					// well.
					RaisePropertyChanged(nameof(FullAccountName));
				}
			}
		}

		[DataMember]
		public string Password
		{
			get => _password;
			// Holds whatever text is assigned; SetPassword is the path that stores the encrypted
			// form; no notification is raised.
			set => _password = value;
		}

		[DataMember]
		public byte[] Entropy { get; set; }

		public string PlainTextPassword
		{
			get
			{
				try
				{
					return Encryption.SymmetricDecryptData(Password);
				}
				catch
				{
					// If decryption throws, the stored text is returned unchanged, so a value that
					// fails decryption is used as the password.
					return Password;
				}
			}
		}

		public void SetPassword(string pw)
		{
			Password = Encryption.SymmetricEncryptData(pw);
		}

		public string FullAccountName
		{
			get
			{
				// Rebuilt as Domain\User, so a dot domain appears as the machine name; with no
				// backslash it is just Account.
				if (!string.IsNullOrEmpty(Domain))
					return Domain + @"\" + User;
				return User;
			}
		}

		public string Domain
		{
			get
			{
				// Text before the first backslash; "\svc" gives an empty domain, and ".x\svc"
				// gives the machine name.
				var iindex = Account.IndexOf(@"\", StringComparison.Ordinal);
				if (iindex >= 0)
				{
					var domain = Account.Substring(0, iindex);
					if (domain.StartsWith(@"."))
						return Environment.MachineName;

					return domain;
				}

				return string.Empty;
			}
		}

		public string UserWithoutDomain
		{
			get
			{
				// Splits at position 0 as well, so "\svc" gives "svc", whereas User returns "\svc"
				// whole.
				var iindex = Account.IndexOf(@"\", StringComparison.Ordinal);
				if (iindex >= 0)
					return Account.Substring(iindex + 1);

				return Account;
			}
		}

		public string User
		{
			get
			{
				var iindex = Account.IndexOf(@"\", StringComparison.Ordinal);
				if (iindex > 0)
					return Account.Substring(iindex + 1);

				return Account;
			}
		}

		public virtual bool IsConfigured
		{
			get
			{
				if (!string.IsNullOrWhiteSpace(Account))
				{
					// The two built-in service identities are accepted without a password.
					if (!string.IsNullOrWhiteSpace(Password) || IsLocalSystemAccount || IsNetworkServiceAccount)
						return true;
				}

				return false;
			}
		}

		public bool IsLocalAccount
		{
			// An account with no backslash has an empty Domain and is therefore not local.
			get { return string.Compare(Domain, Environment.MachineName, StringComparison.OrdinalIgnoreCase) == 0; }
		}

		public bool IsBuiltInAccount
		{
			get
			{
				return (Account.IndexOf(@"Builtin", StringComparison.InvariantCultureIgnoreCase) == 0) ||
				       (Account.IndexOf(@"BUILTIN\Users", StringComparison.InvariantCultureIgnoreCase) == 0);
			}
		}

		public bool IsLocalSystemAccount
		{
			get { return string.Compare(Account, LocalSystemAccount, StringComparison.OrdinalIgnoreCase) == 0; }
		}

		public bool IsNetworkServiceAccount
		{
			get { return string.Compare(Account, NetworkServiceAccount, StringComparison.OrdinalIgnoreCase) == 0; }
		}

		public bool IsAlroraDefaultServiceAccount
		{
			get
			{
				// EndsWith matches both "HOST\__cxne_user__" and the bare name.
				return Account.EndsWith(AlroraDefaultAccount, StringComparison.InvariantCultureIgnoreCase);
			}
		}

		public virtual bool ValidateCredentials()
		{
			try
			{
				// Local accounts are checked against this machine's account store; any other
				// account uses a domain context named by Domain.
				if (IsLocalAccount)
				{
					using (var context = new PrincipalContext(ContextType.Machine, Environment.MachineName))
					{
						return context.ValidateCredentials(User, PlainTextPassword);
					}
				}

				using (var context = new PrincipalContext(ContextType.Domain, Domain))
				{
					return context.ValidateCredentials(User, PlainTextPassword);
				}
			}
			catch (Exception x)
			{
				// Any failure is logged as a warning and reported as false, the same result as
				// wrong credentials.
				Log.WarnFormat(5348, "An error occurred validating account: [{0}]", x.GetExceptionChain());
				return false;
			}
		}

		public override string ToString()
		{
			return FullAccountName;
		}
	}
}
