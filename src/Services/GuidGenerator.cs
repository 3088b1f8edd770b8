/*
 * Static helpers that create GUIDs. Sequential ones come from the Windows RPC runtime call
 * UuidCreateSequential, and a second form of these has its first three fields byte-reversed.
 * Name-based version 3 (MD5) or version 5 (SHA-1) UUIDs are built from a namespace GUID and a
 * name. .NET's Guid byte array stores its first three fields little-endian, while name-based
 * hashing and the version bits use network byte order, so SwapByteOrder converts between the two
 * around each step.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace Sollalin.Services
{
    public static class GuidGenerator
    {
        /// <summary>
        /// Well-known namespace IDs for DNS names, URLs and ISO OIDs, meant as the namespaceId
        /// argument of NewNamespaceUuid.
        /// </summary>
        public static readonly Guid DnsNamespace = new Guid("6ba7b810-9dad-11d1-80b4-00c04fd430c8");
        public static readonly Guid UrlNamespace = new Guid("6ba7b811-9dad-11d1-80b4-00c04fd430c8");
        public static readonly Guid IsoOidNamespace = new Guid("6ba7b812-9dad-11d1-80b4-00c04fd430c8");

        static class NativeMethods
        {
            /// <summary>
            /// P/Invoke into rpcrt4.dll, so this path needs a platform where that Windows DLL can
            /// be loaded.
            /// </summary>
            [DllImport("rpcrt4.dll", SetLastError = true)]
            public static extern int UuidCreateSequential(out Guid guid);
        }

        public static Guid NewSequentialUuid()
        {
            Guid guid;
            NativeMethods.UuidCreateSequential(out guid);
            return guid;
        }

        public static Guid NewSqlSequentialId()
        {
            var bytes = NewSequentialUuid().ToByteArray();
            // Reverses the first three fields in place, e.g. bytes 0..3 of 01 02 03 04 become 04
            // 03 02 01.
            SwapByteOrder(bytes);
            return new Guid(bytes);
        }

        public static Guid NewNamespaceUuid(Guid namespaceId, string name, int version = 5)
        {
            if (name == null) throw new ArgumentNullException("name");
            // Only versions 3 and 5 are name-based hash versions; any other value is rejected
            // before hashing.
            if (version != 3 && version != 5) throw new ArgumentOutOfRangeException("version", "version must be either 3 or 5.");

            var inputBytes = Encoding.UTF8.GetBytes(name);

            var namespaceBytes = namespaceId.ToByteArray();
            // The namespace must be hashed in network byte order, so its little-endian fields are
            // flipped first.
            SwapByteOrder(namespaceBytes);

            byte[] hash;

            // MD5 yields 16 bytes and SHA-1 yields 20, of which only the first 16 are kept below.
            using (var algorithm = version == 3 ? (HashAlgorithm)MD5.Create() : SHA1.Create())
            {
                // The namespace bytes are hashed first and the UTF-8 name after them, in one
                // digest.
                algorithm.TransformBlock(namespaceBytes, 0, namespaceBytes.Length, null, 0);
                algorithm.TransformFinalBlock(inputBytes, 0, inputBytes.Length);
                hash = algorithm.Hash;
            }

            var output = new byte[16];

            Array.Copy(hash, 0, output, 0, 16);

            // The top four bits of byte 6 become the version: for version 5, 0x3A & 0x0F = 0x0A,
            // then | 0x50 gives 0x5A.
            output[6] = (byte)((output[6] & 0x0F) | (version << 4));
            // The top two bits of byte 8 become binary 10 (the variant): 0xFF & 0x3F = 0x3F, then
            // | 0x80 gives 0xBF.
            output[8] = (byte)((output[8] & 0x3F) | 0x80);

            // Converts back to .NET's layout, so the Guid prints its bytes in the hashed order.
            SwapByteOrder(output);

            return new Guid(output);
        }

        /// <summary>
        /// Reverses the 4-byte, 2-byte and 2-byte leading fields in place; applying it twice gives
        /// back the original array.
        /// </summary>
        static void SwapByteOrder(byte[] guid)
        {
            SwapBytes(guid, 0, 3);
            SwapBytes(guid, 1, 2);
            SwapBytes(guid, 4, 5);
            SwapBytes(guid, 6, 7);
        }

        static void SwapBytes(byte[] guid, int left, int right)
        {
            var temp = guid[left];
            guid[left] = guid[right];
            guid[right] = temp;
        }
    }
}
