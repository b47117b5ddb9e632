using System;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using System.Security;

namespace QUABETO.ComLib.Security
{
	//--CalcHMACSHA1 function which used to generate Hash value by HMAC SHA1 Signature algorith method.
	public class Cryptography
	{
		public static string CalcHMACSHA1(string data, string key)
		{
			// ASCII encoding turns non-ASCII characters into '?' before hashing.
			HMACSHA1 sha1 = new HMACSHA1(new System.Text.ASCIIEncoding().GetBytes(key));
			System.Security.Cryptography.CryptoStream cs = new CryptoStream(System.IO.Stream.Null, sha1, CryptoStreamMode.Write);
			// Char count equals byte count only because ASCII uses one byte per character.
			cs.Write(new System.Text.ASCIIEncoding().GetBytes(data), 0, data.Length);
			// Closing finalizes the hash; sha1.Hash is unset before this.
			cs.Close();
			return Convert.ToBase64String(sha1.Hash);
		}
	}
}
