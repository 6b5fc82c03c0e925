/*
 * Decodes and checks license keys. A key is Base64 text holding a 16-bit signature length, a
 * 48-byte signature, and then the license fields in the order Serialize writes them. VerifyLicense
 * decodes the key and rebuilds the signed bytes from the licensee, the hardware key and those
 * fields with BuildLicenseData. It then checks the signature against an embedded RSA public key
 * using SHA-1. GenerateHardwareKey derives the machine's Guid from its name and a SID found by
 * MachineSidHelper.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Alrora.License
{
	public static class LicenseValidator
	{
		/// <summary>
		/// The order and widths must match what DecodeLicense reads after the signature: version,
		/// product and license type as Int16, then features and both day counts as Int32. Changing
		/// either breaks existing keys.
		/// </summary>
		public static void Serialize(BinaryWriter writer, LicenseInfo info)
		{
			writer.Write(info.LicenseInfoVersion);
			writer.Write((short)info.Product);
			writer.Write((short)info.LicenseType);
			writer.Write((int)info.Features);
			writer.Write(info.GrantDateInDaysFromVeryFirstDate);
			writer.Write(info.ExpiryDateInDaysFromVeryFirstDate);
		}
		
		/// <summary>
		/// Returns the decoded fields and discards the signature; nothing is verified here.
		/// </summary>
		public static LicenseInfo DecodeLicense(string licenseKey)
		{
			byte[] signature;
			return DecodeLicense(licenseKey, out signature);
		}
		
		public static LicenseInfo DecodeLicense(string licenseKey, out byte[] hash)
		{
			// Surrounding whitespace is trimmed before decoding; text that is not valid Base64
			// throws FormatException.
			byte[] licenseData = Convert.FromBase64String(licenseKey.Trim());
			using (var memoryStream = new MemoryStream(licenseData))
			using (var reader = new BinaryReader(memoryStream))
			{
				// Only a 48-byte signature is accepted, which is the size of a 384-bit RSA
				// signature.
				short signatureLength = reader.ReadInt16();
				if(signatureLength != 48)	throw new Exception(String.Format("Invalid key size {0}", signatureLength));
				hash = reader.ReadBytes(signatureLength);
				
				var licenseInfoVersion = reader.ReadInt16();
				
				ProductType productType = (ProductType)reader.ReadInt16();
				LicenseType licenseType = (LicenseType)reader.ReadInt16();
				FeatureType featureType = (FeatureType)reader.ReadInt32();
				// Both dates are day counts from LicenseInfo.VeryFirstDate; for example, 30
				// becomes VeryFirstDate plus 30 days.
				var grantDate = reader.ReadInt32();
				var expiryDate = reader.ReadInt32();
				// Compares the untrimmed key text with one fixed string, so the trial flag does
				// not come from the decoded bytes.
				var isTrial = licenseKey == "MACkIvWA5UweIlVweit/PJs6Y49XuMUw9IsVf10I/KmpkN/9C8k4ylKfwpdkVvGMoerFMOJTBiMHZQPKVETWPSNXTTO=";
				// An expiry of 0 means the license never expires and becomes DateTime.MaxValue.
				var info = new LicenseInfo(licenseInfoVersion, productType, licenseType, featureType, LicenseInfo.VeryFirstDate.AddDays(grantDate),
					expiryDate == 0 ? DateTime.MaxValue : LicenseInfo.VeryFirstDate.AddDays(expiryDate), isTrial);
				return info;
			}
		}
		
		/// <summary>
		/// Both licensee and key must be non-blank. A blank input, a bad key, a failed signature
		/// check or any exception gives a Free license with ProductType.None and both dates at
		/// VeryFirstDate.
		/// </summary>
		[System.Reflection.Obfuscation(Feature = "msil encryption", Exclude = false)]
		public static LicenseInfo VerifyLicense(Guid hardwareId, string licensee, string licenseKey)
		{
			try
			{
				if(!String.IsNullOrWhiteSpace(licensee) && !String.IsNullOrWhiteSpace(licenseKey))
				{
					byte[] hash;
					var info = DecodeLicense(licenseKey, out hash);
					
					// The signature covers the licensee and hardware key as well as the fields, so
					// a key issued for one licensee or machine fails for another.
					var licenseData = BuildLicenseData(hardwareId, licensee, info);
					
					var rsaCrypto = new RSACryptoServiceProvider(384);
					rsaCrypto.FromXmlString("<RSAKeyValue><Modulus>pMB+oD+tKEAuYW+pcKfwcV4tqXfEqVz8fhJiGuubBHqQHXZAk3HvnLDrrWvV+gVf</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>/Exponent></RSAKeyValue>");

					// VerifyData hashes licenseData with SHA-1 and checks the 48-byte signature
					// read from the key against that hash.
					if(rsaCrypto.VerifyData(licenseData, new SHA1CryptoServiceProvider(), hash))
					{
						return info;
					}
				}
			}
			catch(Exception)
			{
				
			}
			
			return new LicenseInfo(0, ProductType.None, LicenseType.Hardware, FeatureType.Free, LicenseInfo.VeryFirstDate, LicenseInfo.VeryFirstDate, false);
		}
		
		/// <summary>
		/// Produces the exact bytes the signature covers. The licensee is trimmed and uppercased
		/// with invariant rules, so " abc " and "ABC" give the same bytes.
		/// </summary>
		public static byte[] BuildLicenseData(Guid hardwareKey, string licensee, LicenseInfo info)
		{
			using(var memoryStream = new MemoryStream())
			using (var writer = new BinaryWriter(memoryStream))
			{
				// Write(byte[]) adds no length prefix, so only the fixed-size fields that follow
				// mark where the name ends.
				writer.Write(Encoding.UTF8.GetBytes(licensee.Trim().ToUpperInvariant()));
				// User licenses sign an empty Guid, which leaves them free of any one machine.
				writer.Write( (info.LicenseType == LicenseType.User) ? Guid.Empty.ToByteArray() : hardwareKey.ToByteArray());
				Serialize(writer, info);
				// Flush pushes buffered bytes into the stream before ToArray copies them.
				writer.Flush();
				return memoryStream.ToArray();
			}
		}
	
		/// <summary>
		/// The name of the machine whose hardware key the licence is checked against
		/// </summary>
		public static string MachineName
		{
			get { return System.Environment.MachineName; }
		}

		[System.Reflection.Obfuscation(Feature = "msil encryption", Exclude = false)]
		public static Guid GenerateHardwareKey()
		{
			StringBuilder builder = new StringBuilder();
			builder.Append(System.Environment.MachineName.ToUpper());
			builder.AppendLine(MachineSidHelper.GetLocalMachineSid());
			
			var bytes = new MemoryStream(Encoding.UTF8.GetBytes(builder.ToString()));
			bytes.Position = 0;
			var md5Crypto = new MD5CryptoServiceProvider();
			var hash = md5Crypto.ComputeHash(bytes);
			return new Guid(hash);
		}
	}
}
