/*
 * Holds five string values (signature, OTP, access code, secret key and secure extension), each
 * behind a read-write property that stores and returns it without checks.
 */
using System.Security.Cryptography;

namespace QUABETO.ComLib.Security
{
	public class CheckSum
	{
		string m_strSignature;
		string m_strOTP;
		string m_strAccessCode;
		string m_strSecretKey;
		string m_strSecureExtension;
		
		/// <summary>
		/// Every field starts as an empty string, so getters return null only after a setter is
		/// given null.
		/// </summary>
		public CheckSum()
		{
			m_strSignature        = "";
			m_strOTP              = "";
			m_strAccessCode       = "";
			m_strSecretKey        = "";
			m_strSecureExtension  = "";
		}
		public string signature
			{
				get{ return m_strSignature;}
				set{ m_strSignature = value;}
			}
		public string otp
			{
				get { return m_strOTP; }
				set { m_strOTP = value; }
			}
		public string accesscode
			{
				get { return m_strAccessCode; }
				set { m_strAccessCode = value; }
			}
		public string secretkey
			{
				get{ return m_strSecretKey;}
				set{ m_strSecretKey = value;}
			}
		public string secureextension
		{
			get { return m_strSecureExtension; }
			set { m_strSecureExtension = value; }
		}

	}
}
