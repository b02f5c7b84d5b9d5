/*
 * Groups three byte arrays for a server public key; struct copies share those arrays.
 */
using System.Security.Cryptography;
using NorraVio;

namespace NorraVio.LicenseServerInterfaceTypes
{
	/// <summary>
	/// Server public key
	/// </summary>
	internal struct PublicKeyInfo
	{
	    public byte[] m_key_Id;
	    public byte[] m_key_blob;
	    public byte[] m_key_signature;
	}
}
