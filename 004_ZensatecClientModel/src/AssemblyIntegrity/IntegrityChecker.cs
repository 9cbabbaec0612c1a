/*
 * Holds static hashing and crypto helpers used for integrity checks. It includes a managed MD5, a
 * chooser between that MD5 and the framework provider based on the FIPS-only policy, an AES
 * factory, chunked feeding of stream data into a HashAlgorithm, and a mapper from a PE relative
 * virtual address to a file offset. All state is static and is set by the static constructor,
 * which runs before any member is used. That ordering matters because the MD5 step helpers read
 * the round-constant table it fills. The FIPS policy is read lazily on the first IsFipsOnly call
 * and then reused by CreateAes and HashMd5.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using Metadata;

namespace AssemblyIntegrity
{
    internal partial class IntegrityChecker
    {
        // Fields
        private static bool isReady;
        private static object emptyBuffer;
        /// <summary>
        /// Sixty-four MD5 round constants, filled once in the static constructor; each step helper
        /// reads entry constantIndex - 1, so step numbers run from 1 to 64.
        /// </summary>
        private static object md5Constants;
        private static object indexBuffer;
        [TypeListAttribute(typeof(TypeListAttribute.TypeReference<object>[]))]
        private static bool cachedFlag;
        private static int retryCount;
        /// <summary>
        /// Cached result of CryptoConfig.AllowOnlyFipsAlgorithms; it stays false if reading the
        /// policy throws.
        /// </summary>
        private static bool fipsOnly;
        private static int pendingCount;
        private static bool isClosed;
        private static object cachedStream;
        private static IntPtr moduleHandle;
        private static int offset;
        private static object syncRoot;
        private static IntPtr procHandle;
        private static object keyBytes;
        internal static object propertyCache;
        private static object sortedEntries;
        internal static object callbackTarget;
        private static object lastError;
        /// <summary>
        /// Assembly that defines the type resolved from a metadata handle in the static
        /// constructor.
        /// </summary>
        internal static object hostAssembly;
        private static bool isInitialized;
        private static int stepSize;
        private static long totalLength;
        internal static object transformState;
        private static bool hasAlgorithm;
        /// <summary>
        /// Set once IsFipsOnly has queried the policy, so later calls return fipsOnly without
        /// querying again.
        /// </summary>
        private static bool fipsChecked;
        internal static object outputStream;
        private static object tempFile;
        private static object inputBuffer;
        private static IntPtr baseAddress;
        private static object pendingKey;
        private static IntPtr nativeHandle;
        private static object emptyNames;
        private static object cachedKey;
        private static object cachedIv;
        private static long bytesRead;
        private static Dictionary<int, int> offsetMap;

        /// <summary>
        /// Win32 import that loads a module by file name and returns its handle, or zero on
        /// failure.
        /// </summary>
        [DllImport("kernel32", EntryPoint = "LoadLibrary")]
        public static extern IntPtr LoadLibrary(string fileName);

        /// <summary>
        /// Ansi marshalling is needed because the native GetProcAddress only accepts a
        /// narrow-character export name.
        /// </summary>
        [DllImport("kernel32", EntryPoint = "GetProcAddress", CharSet = CharSet.Ansi)]
        public static extern IntPtr GetProcAddress(IntPtr module, string procName);

        /// <summary>
        /// Sets every static field to a known starting value, including the MD5 constant table and
        /// the empty buffers and collections.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static IntegrityChecker()
        {
            isReady = false;
            // Resolves a type from a metadata token through MetadataResolver and keeps the
            // assembly that defines it.
            hostAssembly = Type.GetTypeFromHandle(MetadataResolver.GetTypeHandle(33554489)).Assembly;
            // Must be filled before ComputeMd5 runs, since every Md5Step call indexes this array;
            // the static constructor guarantees that order.
            md5Constants = new uint[]
            {
                3614090360u, 3905402710u, 606105819u, 3250441966u, 4118548399u, 1200080426u, 2821735955u, 4249261313u,
                1770035416u, 2336552879u, 4294925233u, 2304563134u, 1804603682u, 4254626195u, 2792965006u, 1236535329u,
                4129170786u, 3225465664u, 643717713u, 3921069994u, 3593408605u, 38016083u, 3634488961u, 3889429448u,
                568446438u, 3275163606u, 4107603335u, 1163531501u, 2850285829u, 4243563512u, 1735328473u, 2368359562u,
                4294588738u, 2272392833u, 1839030562u, 4259657740u, 2763975236u, 1272893353u, 4139469664u, 3200236656u,
                681279174u, 3936430074u, 3572445317u, 76029189u, 3654602809u, 3873151461u, 530742520u, 3299628645u,
                4096336452u, 1126891415u, 2878612391u, 4237533241u, 1700485571u, 2399980690u, 4293915773u, 2240044497u,
                1873313359u, 4264355552u, 2734768916u, 1309151649u, 4149444226u, 3174756917u, 718787259u, 3951481745u
            };
            // Both flags start false, so the first IsFipsOnly call reads the real policy.
            fipsChecked = false;
            fipsOnly = false;
            keyBytes = new byte[0];
            transformState = null;
            offsetMap = null;
            syncRoot = new object();
            inputBuffer = new byte[0];
            emptyBuffer = new byte[0];
            baseAddress = IntPtr.Zero;
            moduleHandle = IntPtr.Zero;
            emptyNames = new string[0];
            indexBuffer = new int[0];
            stepSize = 1;
            isInitialized = false;
            sortedEntries = new SortedList();
            offset = 0;
            totalLength = 0L;
            callbackTarget = null;
            outputStream = null;
            bytesRead = 0L;
            retryCount = 0;
            isClosed = false;
            hasAlgorithm = false;
            pendingCount = 0;
            nativeHandle = IntPtr.Zero;
            cachedFlag = false;
            propertyCache = new Hashtable();
            pendingKey = null;
            tempFile = null;
            cachedKey = null;
            cachedIv = null;
            lastError = null;
            cachedStream = null;
            procHandle = IntPtr.Zero;
            try
            {
                // Sends RSACryptoServiceProvider keys to the machine key store instead of the user
                // profile; a failure is swallowed so type initialization never fails on it.
                RSACryptoServiceProvider.UseMachineKeyStore = true;
            }
            catch
            {
            }
        }

        // Methods
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ResetState()
        {
        }

        /// <summary>
        /// Computes a 16-byte MD5 digest of data, which must be a byte array, without any framework
        /// hash class, so it still works where FIPS policy blocks the built-in MD5. An empty array
        /// still yields one padded 64-byte block.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static byte[] ComputeMd5(object data)
        {
            uint[] block = new uint[0x10];
            byte[] padded;
            uint wordCount;
            uint padBits;
            ulong bitLength;
            uint paddedLength;
            // Bits of padding needed to reach 448 mod 512; when the message bits mod 512 exceed
            // 448, the unsigned subtraction wraps, and the cast to int turns it back into a small
            // negative number. For 60 bytes: 480 bits gives -32, and adding 512 gives 480.
            int remainder = (int)((ulong)0x1c0 - (((ulong)(((Array)data).Length * 8)) % ((ulong)0x200L)));
            padBits = (uint)((remainder + 0x200) % 0x200);
            // A zero result means the data already ends at 448 mod 512, yet the 0x80 marker still
            // needs room, so a whole extra 512-bit block is padded. For 56 bytes this gives 56 +
            // 64 + 8 = 128 bytes.
            if (padBits == 0)
            {
                padBits = 0x200;
            }
            // Data, then padding, then 8 bytes for the length; the total is always a multiple of
            // 64. For 55 bytes: 55 + 1 + 8 = 64.
            paddedLength = (uint)((((Array)data).Length + ((long)(padBits >> 3))) + 8);
            bitLength = (ulong)((Array)data).Length * 8L;
            padded = new byte[paddedLength];
            for (int i = 0; i < ((Array)data).Length; i++)
            {
                padded[i] = ((byte[])data)[i];
            }
            // The first padding byte carries the single 1 bit that follows the message; the
            // remaining padding bytes stay zero from the array allocation.
            padded[((Array)data).Length] = (byte)0x80;
            // Writes the bit length into the last 8 bytes, lowest byte first: with i = 8 the low
            // byte lands at paddedLength - 8.
            for (int i = 8; i > 0; i--)
            {
                padded[(int)((long)(paddedLength - i))] = (byte)((bitLength >> ((8 - i) * 8)) & ((ulong)0xff));
            }
            wordCount = (uint)((padded.Length * 8) / 0x20);
            uint a = 0x67452301;
            uint b = 0xefcdab89;
            uint c = 0x98badcfe;
            uint d = 0x10325476;
            // Each pass consumes one 64-byte chunk, starting at chunk * 64.
            for (uint chunk = 0; chunk < (wordCount / ((uint)0x10)); chunk++)
            {
                uint chunkStart = chunk << 6;
                // j steps 0, 4, … 60, assembling sixteen little-endian 32-bit words into block.
                for (uint j = 0; j < 0x3d; j += 4)
                {
                    block[j >> 2] = ((uint)padded[(int)((long)(chunkStart + (j + 3)))] << 24) | (((uint)padded[(int)((long)(chunkStart + (j + 2)))]) << 16) | (((uint)padded[(int)((long)(chunkStart + (j + 1)))]) << 8) | (uint)padded[(int)((long)(chunkStart + j))];
                }
                // Chaining values from before this chunk, added back after the 64 steps.
                uint savedA = a;
                uint savedB = b;
                uint savedC = c;
                uint savedD = d;
                // Round one uses word indexes 0 to 15 in order, with shifts 7, 12, 17 and 22; each
                // call rotates which of a, b, c and d is updated.
                Md5StepF(ref a, b, c, d, 0, 7, 1, block);
                Md5StepF(ref d, a, b, c, 1, 12, 2, block);
                Md5StepF(ref c, d, a, b, 2, 0x11, 3, block);
                Md5StepF(ref b, c, d, a, 3, 0x16, 4, block);
                Md5StepF(ref a, b, c, d, 4, 7, 5, block);
                Md5StepF(ref d, a, b, c, 5, 12, 6, block);
                Md5StepF(ref c, d, a, b, 6, 0x11, 7, block);
                Md5StepF(ref b, c, d, a, 7, 0x16, 8, block);
                Md5StepF(ref a, b, c, d, 8, 7, 9, block);
                Md5StepF(ref d, a, b, c, 9, 12, 10, block);
                Md5StepF(ref c, d, a, b, 10, 0x11, 11, block);
                Md5StepF(ref b, c, d, a, 11, 0x16, 12, block);
                Md5StepF(ref a, b, c, d, 12, 7, 13, block);
                Md5StepF(ref d, a, b, c, 13, 12, 14, block);
                Md5StepF(ref c, d, a, b, 14, 0x11, 15, block);
                Md5StepF(ref b, c, d, a, 15, 0x16, 0x10, block);
                // Round two takes word (1 + 5i) mod 16 for step i, with shifts 5, 9, 14 and 20.
                Md5StepG(ref a, b, c, d, 1, 5, 0x11, block);
                Md5StepG(ref d, a, b, c, 6, 9, 0x12, block);
                Md5StepG(ref c, d, a, b, 11, 14, 0x13, block);
                Md5StepG(ref b, c, d, a, 0, 20, 20, block);
                Md5StepG(ref a, b, c, d, 5, 5, 0x15, block);
                Md5StepG(ref d, a, b, c, 10, 9, 0x16, block);
                Md5StepG(ref c, d, a, b, 15, 14, 0x17, block);
                Md5StepG(ref b, c, d, a, 4, 20, 0x18, block);
                Md5StepG(ref a, b, c, d, 9, 5, 0x19, block);
                Md5StepG(ref d, a, b, c, 14, 9, 0x1a, block);
                Md5StepG(ref c, d, a, b, 3, 14, 0x1b, block);
                Md5StepG(ref b, c, d, a, 8, 20, 0x1c, block);
                Md5StepG(ref a, b, c, d, 13, 5, 0x1d, block);
                Md5StepG(ref d, a, b, c, 2, 9, 30, block);
                Md5StepG(ref c, d, a, b, 7, 14, 0x1f, block);
                Md5StepG(ref b, c, d, a, 12, 20, 0x20, block);
                // Round three takes word (5 + 3i) mod 16, with shifts 4, 11, 16 and 23.
                Md5StepH(ref a, b, c, d, 5, 4, 0x21, block);
                Md5StepH(ref d, a, b, c, 8, 11, 0x22, block);
                Md5StepH(ref c, d, a, b, 11, 0x10, 0x23, block);
                Md5StepH(ref b, c, d, a, 14, 0x17, 0x24, block);
                Md5StepH(ref a, b, c, d, 1, 4, 0x25, block);
                Md5StepH(ref d, a, b, c, 4, 11, 0x26, block);
                Md5StepH(ref c, d, a, b, 7, 0x10, 0x27, block);
                Md5StepH(ref b, c, d, a, 10, 0x17, 40, block);
                Md5StepH(ref a, b, c, d, 13, 4, 0x29, block);
                Md5StepH(ref d, a, b, c, 0, 11, 0x2a, block);
                Md5StepH(ref c, d, a, b, 3, 0x10, 0x2b, block);
                Md5StepH(ref b, c, d, a, 6, 0x17, 0x2c, block);
                Md5StepH(ref a, b, c, d, 9, 4, 0x2d, block);
                Md5StepH(ref d, a, b, c, 12, 11, 0x2e, block);
                Md5StepH(ref c, d, a, b, 15, 0x10, 0x2f, block);
                Md5StepH(ref b, c, d, a, 2, 0x17, 0x30, block);
                // Round four takes word 7i mod 16, with shifts 6, 10, 15 and 21.
                Md5StepI(ref a, b, c, d, 0, 6, 0x31, block);
                Md5StepI(ref d, a, b, c, 7, 10, 50, block);
                Md5StepI(ref c, d, a, b, 14, 15, 0x33, block);
                Md5StepI(ref b, c, d, a, 5, 0x15, 0x34, block);
                Md5StepI(ref a, b, c, d, 12, 6, 0x35, block);
                Md5StepI(ref d, a, b, c, 3, 10, 0x36, block);
                Md5StepI(ref c, d, a, b, 10, 15, 0x37, block);
                Md5StepI(ref b, c, d, a, 1, 0x15, 0x38, block);
                Md5StepI(ref a, b, c, d, 8, 6, 0x39, block);
                Md5StepI(ref d, a, b, c, 15, 10, 0x3a, block);
                Md5StepI(ref c, d, a, b, 6, 15, 0x3b, block);
                Md5StepI(ref b, c, d, a, 13, 0x15, 60, block);
                Md5StepI(ref a, b, c, d, 4, 6, 0x3d, block);
                Md5StepI(ref d, a, b, c, 11, 10, 0x3e, block);
                Md5StepI(ref c, d, a, b, 2, 15, 0x3f, block);
                Md5StepI(ref b, c, d, a, 9, 0x15, 0x40, block);
                // Feed-forward: adds this chunk's result to the prior state, wrapping mod 2^32.
                a += savedA;
                b += savedB;
                c += savedC;
                d += savedD;
            }
            // BitConverter writes each word in host byte order, which is the little-endian MD5
            // order on little-endian machines.
            byte[] digest = new byte[0x10];
            Array.Copy(BitConverter.GetBytes(a), 0, digest, 0, 4);
            Array.Copy(BitConverter.GetBytes(b), 0, digest, 4, 4);
            Array.Copy(BitConverter.GetBytes(c), 0, digest, 8, 4);
            Array.Copy(BitConverter.GetBytes(d), 0, digest, 12, 4);
            return digest;
        }

        /// <summary>
        /// One round-one step: a becomes b plus the left rotation of a + F(b,c,d) + word[index] +
        /// constant. F takes bits of c where b is set and bits of d elsewhere.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void Md5StepF(ref uint a, uint b, uint c, uint d, uint index, ushort shift, uint constantIndex, object block)
        {
            a = b + RotateLeft((a + ((b & c) | ((~b) & d))) + ((uint[])block)[index] + ((uint[])md5Constants)[constantIndex - 1], shift);
        }

        /// <summary>
        /// Round-two step; G takes bits of b where d is set and bits of c elsewhere.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void Md5StepG(ref uint a, uint b, uint c, uint d, uint index, ushort shift, uint constantIndex, object block)
        {
            a = b + RotateLeft((a + ((b & d) | (c & (~d)))) + ((uint[])block)[index] + ((uint[])md5Constants)[constantIndex - 1], shift);
        }

        /// <summary>
        /// Round-three step; H is the bitwise parity of b, c and d.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void Md5StepH(ref uint a, uint b, uint c, uint d, uint index, ushort shift, uint constantIndex, object block)
        {
            a = b + RotateLeft((a + (b ^ c ^ d)) + ((uint[])block)[index] + ((uint[])md5Constants)[constantIndex - 1], shift);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void Md5StepI(ref uint a, uint b, uint c, uint d, uint index, ushort shift, uint constantIndex, object block)
        {
            a = b + RotateLeft(((a + (c ^ (b | (~d)))) + ((uint[])block)[index]) + ((uint[])md5Constants)[constantIndex - 1], shift);
        }

        /// <summary>
        /// Circular left shift of a 32-bit value; callers pass counts 4 to 23, so neither shift
        /// amount reaches 0 or 32.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static uint RotateLeft(uint value, ushort count)
        {
            return ((value >> (((int)0x20) - count)) | (value << count));
        }

        /// <summary>
        /// The policy is read on the first call only; later calls return the cached fipsOnly.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsFipsOnly()
        {
            if (!fipsChecked)
            {
                CheckFipsPolicy();
                fipsChecked = true;
            }
            return fipsOnly;
        }

        /// <summary>
        /// Under FIPS-only policy it returns the CSP-backed AES, because RijndaelManaged is not
        /// FIPS-validated. Otherwise it tries RijndaelManaged first.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static SymmetricAlgorithm CreateAes()
        {
            SymmetricAlgorithm algorithm = null;
            if (IsFipsOnly())
            {
                algorithm = new AesCryptoServiceProvider();
            }
            else
            {
                try
                {
                    algorithm = new RijndaelManaged();
                }
                catch
                {
                    // If RijndaelManaged cannot be constructed, AesCryptoServiceProvider is
                    // created by reflection from System.Core using its full assembly name.
                    algorithm = (SymmetricAlgorithm)Activator.CreateInstance("System.Core, Version=3.5.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089", "System.Security.Cryptography.AesCryptoServiceProvider").Unwrap();
                }
            }
            return algorithm;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void CheckFipsPolicy()
        {
            try
            {
                // Exceptions are swallowed, leaving fipsOnly at false, so callers then take the
                // non-FIPS paths.
                fipsOnly = CryptoConfig.AllowOnlyFipsAlgorithms;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Both branches return the same 16-byte digest. The framework MD5 is used unless FIPS-only
        /// policy is in force, because that provider refuses to run under the policy; then the
        /// managed ComputeMd5 is used.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static byte[] HashMd5(object data)
        {
            if (!IsFipsOnly())
            {
                return new MD5CryptoServiceProvider().ComputeHash((byte[])data);
            }
            return ComputeMd5(data);
        }

        /// <summary>
        /// Feeds count bytes from the stream's current position into hash, using buffer as scratch
        /// space; a count of zero reads nothing. The hash is left open, so its value needs a later
        /// TransformFinalBlock call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void HashStream(object hash, object stream, uint count, object buffer)
        {
            while (count > 0)
            {
                // Each chunk is the smaller of the remaining count and the buffer length. For
                // count 10000 and a 4096-byte buffer, the chunks are 4096, 4096 and 1808.
                int chunk = count > ((uint)((Array)buffer).Length) ? ((int)((Array)buffer).Length) : ((int)count);
                ((Stream)stream).Read((byte[])buffer, 0, chunk);
                HashBlock(hash, buffer, 0, chunk);
                count -= (uint)chunk;
            }
        }

        /// <summary>
        /// Passes buffer as both input and output at the same offset, so TransformBlock's
        /// copy-through leaves the bytes unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void HashBlock(object hash, object buffer, int start, int count)
        {
            ((HashAlgorithm)hash).TransformBlock((byte[])buffer, start, count, (byte[])buffer, start);
        }

        /// <summary>
        /// Walks the PE section table, where each header is 40 bytes; at offset 8 come VirtualSize,
        /// VirtualAddress, SizeOfRawData (skipped) and PointerToRawData. Leaves the reader's stream
        /// position inside the table, so callers must reposition it afterwards.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static uint RvaToFileOffset(uint rva, int sectionCount, long sectionTableStart, object reader)
        {
            for (int i = 0; i < sectionCount; i++)
            {
                ((BinaryReader)reader).BaseStream.Position = sectionTableStart + ((i * 40) + 8);
                uint virtualSize = ((BinaryReader)reader).ReadUInt32();
                uint virtualAddress = ((BinaryReader)reader).ReadUInt32();
                ((BinaryReader)reader).ReadUInt32();
                uint rawDataPointer = ((BinaryReader)reader).ReadUInt32();
                // Only the section whose virtual range contains rva is used. With VirtualAddress
                // 0x2000, VirtualSize 0x1000 and PointerToRawData 0x400, an rva of 0x2010 maps to
                // 0x410.
                if ((virtualAddress <= rva) && (rva < (virtualAddress + virtualSize)))
                {
                    return ((rawDataPointer + rva) - virtualAddress);
                }
            }
            // Zero means no section contains rva.
            return 0;
        }
    }
}
