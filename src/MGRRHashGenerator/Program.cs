/*
 * Builds a CRC32-based bucketed lookup table for file names given on the command line and prints
 * it. Main takes the names from the arguments after the first one, stopping at the "data_names"
 * marker, and passes them to GenerateHashData. GenerateHashData hashes each lowercased name, sorts
 * the entries by the top bits of the hash and records where each bucket starts. It returns the
 * table together with its byte size. Main prints the shift, then the bucket offsets, hashes and
 * indices between marker lines, and finally the size.
 */
using System;
using System.Collections.Generic;
using System.IO.Hashing;
using System.Linq;
using System.Text;
using System.Threading;

namespace MGRRHashGenerator
{
    class Program
    {
        public struct DatFileEntry
        {
            public string Name;
            public byte[] Data;

            /// <summary>
            /// Predicates for Array.FindIndex, which returns -1 when no argument matches.
            /// </summary>
            private static bool Isfilething(string s)
            {
                if (s == "file_names") { return true; } else { return false; }
            }
            private static bool Isdatathing(string s)
            {
                if (s == "data_names") { return true; } else { return false; }
            }
            static void Main(string[] args)
            {
                if(args.Length == 0) {
                    Console.WriteLine("No arguments, exiting in 3 seconds");
                    Thread.Sleep(3000);
                }
                else
                {
                    int indexfiles = Array.FindIndex(args, Isfilething);
                    int indexdata = Array.FindIndex(args, Isdatathing);
                    List<DatFileEntry> folderfileentries = new List<DatFileEntry>();
                    // Starts at 1, so args[0] is never a name. If "data_names" is absent,
                    // indexdata is -1, the break never fires and every later argument is taken.
                    for (int i = 1; i < args.Length; i++)
                    {
                        if (i == indexdata) { break; }
                        folderfileentries.Add(new DatFileEntry { Name = args[i] });
                    }
                    DatHashData hashData = GenerateHashData(folderfileentries.ToArray());
                    Console.WriteLine(hashData.PrehashShift);
                    Console.WriteLine("BUCKET_OFFSET_BEGIN");
                    foreach (var item in hashData.BucketOffsets.ToArray())
                    {
                        Console.WriteLine(item);
                    }
                    Console.WriteLine("HASHES_BEGIN");
                    foreach (var item in hashData.Hashes.ToArray())
                    {
                        Console.WriteLine(item);
                    }
                    Console.WriteLine("INDICES_BEGIN");
                    foreach (var item in hashData.Indices.ToArray())
                    {
                        Console.WriteLine(item);
                    }
                    Console.WriteLine("END");
                    Console.WriteLine(hashData.StructSize);
                }
            }

            public static DatHashData GenerateHashData(DatFileEntry[] Files)
            {
                // Example with 5 files: log2(5) is 2.32, truncated to 2, plus 1 gives 3 bits. The
                // shift is then 29 and N = 1 << 2 = 4 buckets.
                int BitsNeeded = (int)Math.Log(Files.Length, 2) + 1;
                var PrehashShift = Math.Min(31, 32 - BitsNeeded);
                int N = 1 << (31 - PrehashShift);
                var bucketoffsets = Enumerable.Repeat((short)-1, N).ToList();
                // Masking clears the sign bit, so crc32 >> PrehashShift stays within 0..N-1. The i
                // field keeps each entry's original file position.
                var hashEntries = Files.Select((t, i) => (crc32: (int)Crc32.HashToUInt32(Encoding.ASCII.GetBytes(t.Name.ToLower())) & 0x7FFFFFFF, i: (short)i))
                    .OrderBy(x => x.crc32 >> PrehashShift).ToList();
                // Because the entries are sorted by bucket, the first hit for a bucket is where it
                // starts. Buckets with no entries keep -1.
                for (int i = 0; i < Files.Length; i++)
                    if (bucketoffsets[hashEntries[i].crc32 >> PrehashShift] == -1)
                        bucketoffsets[hashEntries[i].crc32 >> PrehashShift] = (short)i;
                // The size counts 4 bytes for the shift, 2 per offset, 4 per hash and 2 per index.
                // With 5 files and 4 buckets that is 4+8+20+10 = 42.
                DatHashData hashData = new DatHashData()
                {
                    PrehashShift = PrehashShift,
                    BucketOffsets = bucketoffsets,
                    Hashes = hashEntries.Select(x => x.crc32).ToList(),
                    Indices = hashEntries.Select(x => x.i).ToList(),
                    StructSize = 4 + 2 * bucketoffsets.Count + 4 * hashEntries.Count + 2 * hashEntries.Count,
                };
                return hashData;
            }
        }
        /// <summary>
        /// Hashes and Indices are parallel lists in sorted bucket order.
        /// </summary>
        public struct DatHashData
        {
            public int PrehashShift;
            public List<Int16> BucketOffsets;
            public List<int> Hashes;
            public List<Int16> Indices;
            public int StructSize;
        }

    }
}
