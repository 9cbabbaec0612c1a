/*
 * Frames SuperSocket input: the base class reads a fixed header of SocketPackage.HeaderSize bytes,
 * and GetBodyLengthFromHeader turns it into a body length. ResolvePackage then reads the buffered
 * bytes and builds a SocketPackage with DeserializeText.
 */
namespace PackageFiltering
{
    using System.IO;
    using SocketPackets;
    using SuperSocket.ProtoBase;

    internal class PackageReceiveFilter : FixedHeaderReceiveFilter<SocketPackage>
    {
        public PackageReceiveFilter()
            : base(SocketPackage.HeaderSize)
        {
        }

        protected override int GetBodyLengthFromHeader(IBufferStream bufferStream, int length)
        {
            var reader = new BinaryReader(bufferStream.GetCurrentStream());
            // BinaryReader reads this Int32 little-endian; it counts the header too.
            int packageLength = reader.ReadInt32();
            if (packageLength < SocketPackage.HeaderSize)
            {
                throw new InvalidDataException("Invalid package length: " + packageLength);
            }
            // A value equal to HeaderSize gives an empty body; smaller values throw above.
            return packageLength - SocketPackage.HeaderSize;
        }

        public override SocketPackage ResolvePackage(IBufferStream bufferStream)
        {
            var reader = new BinaryReader(bufferStream.GetCurrentStream());
            byte[] data = reader.ReadBytes((int)bufferStream.Length);
            var package = new SocketPackage();
            package.DeserializeText(data);
            return package;
        }
    }
}
