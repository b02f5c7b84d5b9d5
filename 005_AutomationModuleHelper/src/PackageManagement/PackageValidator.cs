using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace AutomationModule.Helper.PackageManagement
{
    public class PackageValidator : IPackageValidator
    {
        private readonly string[] _thumbPrints;

        public PackageValidator(IConfiguration configuration)
        {
            _thumbPrints = configuration.CertificateThumbprints;
        }

        public SignatureValidationResult ValidateSignature(string filePath)
        {
            if (!File.Exists(filePath))
                return SignatureValidationResult.FileNotFound;

            try
            {
                var root = X509Certificate.CreateFromSignedFile(filePath);
                var x509 = new X509Certificate2(root);
                return _thumbPrints
                    .Any(_ => string.Equals(_, x509.Thumbprint, StringComparison.CurrentCultureIgnoreCase))
                    ? SignatureValidationResult.ValidSignature
                    : SignatureValidationResult.InvalidSignature;
            }
            catch (CryptographicException)
            {
                return SignatureValidationResult.NoSignature;
            }
        }
    }
}
