using System;
using System.Security.Cryptography;

namespace NorraVio
{
    /// <summary>
    /// Checks what a license server or a key file signed: an RSA public key given as a CSP key blob,
    /// signatures over SHA-256, as this library and the licence server stand-in choose them.
    /// </summary>
    internal class MCryptoManager
    {
        private RSACryptoServiceProvider m_public_key;

        public bool ImportPublicKeySign(byte[] i_key_blob)
        {
            try
            {
                var key = new RSACryptoServiceProvider();
                key.ImportCspBlob(i_key_blob);
                m_public_key = key;
                return true;
            }
            catch (CryptographicException)
            {
                return false;
            }
        }

        public bool VerifySignature(byte[] i_data, uint i_length, byte[] i_signature)
        {
            if (m_public_key == null || i_data == null || i_signature == null)
            {
                return false;
            }

            var data = new byte[i_length];
            Array.Copy(i_data, data, i_length);
            return m_public_key.VerifyData(data, CryptoConfig.MapNameToOID("SHA256"), i_signature);
        }
    }
}
