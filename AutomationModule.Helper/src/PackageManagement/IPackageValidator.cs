/*
 * Signature check contract: ValidateSignature reports a missing file, no signature, an invalid
 * signature or a valid one as one of four enum values.
 */
namespace AutomationModule.Helper.PackageManagement
{
    public enum SignatureValidationResult
    {
        FileNotFound,
        NoSignature,

        InvalidSignature,
        ValidSignature
    }

    public interface IPackageValidator
    {
        SignatureValidationResult ValidateSignature(string filePath);
    }
}
