using System;
using System.IO;
using System.Text;

namespace JalbeRix
{
    /// <summary>
    /// A FileStream whose bytes are XORed with the Cryptor key by file position, so seeking still
    /// works. Reading and writing are the same operation.
    /// </summary>
    public class EncryptStream : FileStream
    {
        private static readonly byte[] _Key = Encoding.UTF8.GetBytes("luckyprg");

        public EncryptStream(string path, FileMode mode, FileAccess access, FileShare share, int bufferSize, bool useAsync)
            : base(path, mode, access, share, bufferSize, useAsync)
        {
        }

        private static void Xor(Span<byte> bytes, long position)
        {
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] ^= _Key[(position + i) % _Key.Length];
            }
        }

        public override int Read(byte[] array, int offset, int count)
        {
            long position = Position;
            int read = base.Read(array, offset, count);
            Xor(array.AsSpan(offset, read), position);
            return read;
        }

        public override int Read(Span<byte> buffer)
        {
            byte[] array = new byte[buffer.Length];
            int read = Read(array, 0, array.Length);
            array.AsSpan(0, read).CopyTo(buffer);
            return read;
        }

        public override int ReadByte()
        {
            byte[] one = new byte[1];
            return Read(one, 0, 1) == 1 ? one[0] : -1;
        }

        public override void Write(byte[] array, int offset, int count)
        {
            byte[] copy = array.AsSpan(offset, count).ToArray();
            Xor(copy, Position);
            base.Write(copy, 0, count);
        }

        public override void Write(ReadOnlySpan<byte> buffer)
        {
            Write(buffer.ToArray(), 0, buffer.Length);
        }

        public override void CopyTo(Stream destination, int bufferSize)
        {
            byte[] buffer = new byte[bufferSize];
            int read;
            while ((read = Read(buffer, 0, buffer.Length)) > 0)
            {
                destination.Write(buffer, 0, read);
            }
        }
    }
}
