/*
 * Computes a table-driven checksum over a sequence. The constructor fills a 256-entry lookup table
 * once from the constant, and ComputeChecksum folds every element through that table, then inverts
 * the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PeldeRen.ClientLibrary.Tool;

namespace Checksum
{
    class Crc32
    {
        private readonly uint[] _lookupTable;

        public Crc32()
        {
            _lookupTable = Enumerable.Range(0, 256).Select(i => {
                var tmp = (uint)i;
                for (var j = 0; j < 8; j++)
                {
                    if ((tmp & 1) != 0)
                        tmp = 0xedb88320 ^ (tmp >> 1);
                    else
                        tmp >>= 1;
                }
                return tmp;
            }).ToArray();
        }

        public uint ComputeChecksum<T>(IEnumerable<T> c)
        {
            try
            {
                // The fold starts from 0xffffffff, and each element goes through Convert.ToByte,
                // so values outside 0–255 or types that can't be converted end in the catches
                // below. An empty sequence yields 0.
                return ~c.Aggregate(0xffffffff, (crc32, cs) => _lookupTable[(crc32 & 0xff) ^ Convert.ToByte(cs)] ^ (crc32 >> 8));
            }
            catch (FormatException ex)
            {
                throw new CrcException("CRC计算异常。", ex);
            }
            catch (InvalidCastException ex)
            {
                throw new CrcException("CRC计算异常。", ex);
            }
            catch (OverflowException ex)
            {
                throw new CrcException("CRC计算异常。", ex);
            }
        }
    }
}
