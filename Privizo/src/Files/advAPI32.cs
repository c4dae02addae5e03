/*
 * The Windows CryptoAPI functions that DekispartFile encrypts its export with (advapi32.dll, so
 * Windows only).
 */
using System;
using System.Runtime.InteropServices;

namespace Privizo.Files
{
    /// <summary>
    /// P/Invoke declarations for the advapi32 CryptoAPI calls. Each returns false on failure, and
    /// SetLastError lets a caller read the error code afterwards through Marshal.GetLastWin32Error.
    /// </summary>
    internal static class advAPI32
    {
        /// <summary>
        /// These are the wincrypt algorithm identifiers: the MD5 hash, and the RC4 key that
        /// CryptDeriveKey derives from that hash.
        /// </summary>
        internal enum ALG_ID : uint
        {
            CALG_MD5 = 0x00008003,
            CALG_RC4 = 0x00006801,
        }

        /// <summary>
        /// With CharSet.Unicode the runtime binds the wide-character CryptAcquireContextW entry
        /// point and passes the container and provider names as UTF-16.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern bool CryptAcquireContext(ref IntPtr hProv, string pszContainer, string pszProvider, uint dwProvType, uint dwFlags);

        [DllImport("advapi32.dll", SetLastError = true)]
        internal static extern bool CryptCreateHash(IntPtr hProv, ALG_ID Algid, IntPtr hKey, uint dwFlags, out IntPtr phHash);

        [DllImport("advapi32.dll", SetLastError = true)]
        internal static extern bool CryptHashData(IntPtr hHash, byte[] pbData, int dwDataLen, uint dwFlags);

        [DllImport("advapi32.dll", SetLastError = true)]
        internal static extern bool CryptDeriveKey(IntPtr hProv, ALG_ID Algid, IntPtr hBaseData, uint dwFlags, ref IntPtr phKey);

        /// <summary>
        /// pdwDataLen holds the number of bytes to encrypt on input and the encrypted length on
        /// output. dwBufLen is the capacity of pbData, and the encryption is done in place.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        internal static extern bool CryptEncrypt(IntPtr hKey, IntPtr hHash, bool Final, uint dwFlags, byte[] pbData, ref int pdwDataLen, int dwBufLen);

        [DllImport("advapi32.dll", SetLastError = true)]
        internal static extern bool CryptDecrypt(IntPtr hKey, IntPtr hHash, bool Final, uint dwFlags, byte[] pbData, ref int pdwDataLen);

        [DllImport("advapi32.dll", SetLastError = true)]
        internal static extern bool CryptDestroyHash(IntPtr hHash);

        /// <summary>
        /// Destroy keys and hashes before releasing the context they were created from.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        internal static extern bool CryptDestroyKey(IntPtr hKey);

        [DllImport("advapi32.dll", SetLastError = true)]
        internal static extern bool CryptReleaseContext(IntPtr hProv, uint dwFlags);
    }
}
