/*
 * Decides whether a file was signed by one of the configured certificates and has not changed
 * since. ValidateSignature reads the signer certificate and compares its thumbprint with the list
 * taken at construction. Only on a match does it ask Windows, through WinVerifyTrust, to check the
 * signature against the file content. The outcome is FileNotFound, NoSignature, InvalidSignature
 * or ValidSignature. The native structs must match the layouts Windows expects.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace AutomationModule.Helper.PackageManagement
{
    public class PackageValidator : IPackageValidator
    {
        private readonly string[] _thumbPrints;

        public PackageValidator(IConfiguration configuration)
        {
            // The array reference is captured once, and every later validation uses it.
            _thumbPrints = configuration.CertificateThumbprints;
        }

        public SignatureValidationResult ValidateSignature(string filePath)
        {
            if (!File.Exists(filePath))
                return SignatureValidationResult.FileNotFound;

            try
            {
                // Throws CryptographicException when the file carries no Authenticode signature,
                // which the catch reports as NoSignature.
                var root = X509Certificate.CreateFromSignedFile(filePath);
                var x509 = new X509Certificate2(root);
                // The thumbprint match ignores case, since hex strings can differ only in letter
                // case. Because && short-circuits, the native check runs only for an allowed
                // signer.
                return _thumbPrints
                    .Any(_ => string.Equals(_, x509.Thumbprint, StringComparison.CurrentCultureIgnoreCase))
                    && IsSignatureIntact(filePath)
                    ? SignatureValidationResult.ValidSignature
                    : SignatureValidationResult.InvalidSignature;
            }
            catch (CryptographicException)
            {
                return SignatureValidationResult.NoSignature;
            }
        }

        // The certificate alone says who signed the file; WinVerifyTrust also checks the signature
        // against the file's content, so a file changed after signing is refused.
        private static bool IsSignatureIntact(string filePath)
        {
            // An unmanaged UTF-16 copy of the path for the native call. The finally block frees it
            // even when the call throws.
            var path = Marshal.StringToHGlobalUni(filePath);
            // Pinning keeps the struct's address fixed while WinVerifyTrust reads it through
            // FileInfo. The Size fields let the API identify the struct version.
            var file = GCHandle.Alloc(new WinTrustFileInfo { Size = Marshal.SizeOf(typeof(WinTrustFileInfo)), FilePath = path }, GCHandleType.Pinned);
            try
            {
                var data = new WinTrustData { Size = Marshal.SizeOf(typeof(WinTrustData)), UIChoice = WtdUiNone, UnionChoice = WtdChoiceFile, FileInfo = file.AddrOfPinnedObject() };
                // A null window handle combined with no UI means no dialog appears. Only a return
                // of 0 means trusted, and any other code counts as a failed check.
                return WinVerifyTrust(IntPtr.Zero, WinTrustActionGenericVerifyV2, ref data) == 0;
            }
            finally
            {
                file.Free();
                Marshal.FreeHGlobal(path);
            }
        }

        /// <summary>
        /// Native constants for the call: show no UI, use the file member of the data union, and
        /// apply the generic Authenticode verify action.
        /// </summary>
        private const int WtdUiNone = 2;
        private const int WtdChoiceFile = 1;
        private static readonly Guid WinTrustActionGenericVerifyV2 = new Guid("00AAC56B-CD44-11d0-8CC2-00C04FC295EE");

        /// <summary>
        /// Sequential layout keeps the field order and sizes the same as the native
        /// WINTRUST_FILE_INFO. Reordering fields would corrupt the call.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct WinTrustFileInfo
        {
            public int Size;
            public IntPtr FilePath;
            public IntPtr File;
            public IntPtr KnownSubject;
        }

        /// <summary>
        /// Mirrors the native WINTRUST_DATA field for field. Fields that are left unset stay 0 or
        /// IntPtr.Zero.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct WinTrustData
        {
            public int Size;
            public IntPtr PolicyCallbackData;
            public IntPtr SipClientData;
            public int UIChoice;
            public int RevocationChecks;
            public int UnionChoice;
            public IntPtr FileInfo;
            public int StateAction;
            public IntPtr StateData;
            public IntPtr UrlReference;
            public int ProvFlags;
            public int UIContext;
        }

        /// <summary>
        /// ExactSpelling binds to the export named exactly WinVerifyTrust, and LPStruct passes the
        /// Guid as a pointer.
        /// </summary>
        [DllImport("wintrust.dll", ExactSpelling = true)]
        private static extern int WinVerifyTrust(IntPtr window, [MarshalAs(UnmanagedType.LPStruct)] Guid action, ref WinTrustData data);
    }
}
