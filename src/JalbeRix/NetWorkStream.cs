/*
 * Keeps a packet body in one MemoryStream that every read and write shares, so both move the same
 * Position. SetData or Reset replaces the buffer before reading. Read and Write take a field type
 * name and convert through BitConverter, and a string is preceded by its UTF-8 byte count as a
 * ushort. Reading past the end throws EndOfStreamException, and an unknown type name throws
 * JalbeRixException.
 */
using System;
using System.IO;
using System.Text;

namespace JalbeRix
{
    /// <summary>
    /// The body of a packet: little-endian values, strings as a ushort length and UTF-8 bytes.
    /// </summary>
    public class NetWorkStream
    {
        private MemoryStream _Stream = new MemoryStream();

        public long Position
        {
            get { return _Stream.Position; }
            set { _Stream.Position = value; }
        }

        public byte[] ToArray()
        {
            return _Stream.ToArray();
        }

        public void SetData(byte[] data)
        {
            // A new stream drops any earlier bytes instead of writing over them. Position goes
            // back to 0 so the first read starts at the first byte.
            _Stream = new MemoryStream();
            _Stream.Write(data, 0, data.Length);
            _Stream.Position = 0;
        }

        /// <summary>
        /// Reads the same bytes as the other stream, from its position.
        /// </summary>
        public void Reset(NetWorkStream other)
        {
            // ToArray returns the whole buffer whatever the position, so the other stream's
            // position is copied as a separate step. The other stream itself is not changed.
            SetData(other.ToArray());
            Position = other.Position;
        }

        private byte[] ReadBytes(int count)
        {
            byte[] bytes = new byte[count];
            // On a MemoryStream, Read returns fewer bytes only when the body ends early. Throwing
            // here keeps a short packet from yielding zero-filled values.
            if (_Stream.Read(bytes, 0, count) != count)
            {
                throw new EndOfStreamException("Packet body too short");
            }
            return bytes;
        }

        public byte ReadUChar()
        {
            return ReadBytes(1)[0];
        }

        public ushort ReadUShort()
        {
            return BitConverter.ToUInt16(ReadBytes(2), 0);
        }

        public void WriteUChar(byte value)
        {
            _Stream.WriteByte(value);
        }

        public void WriteUShort(ushort value)
        {
            _Stream.Write(BitConverter.GetBytes(value), 0, 2);
        }

        /// <summary>
        /// Reads one value of a rule field type: byte, bool, short, ushort, int, uint, long, ulong,
        /// float, double or string.
        /// </summary>
        public object Read(string type)
        {
            switch (type)
            {
                case "byte": return ReadUChar();
                // Any nonzero byte reads as true, not only 1.
                case "bool": return ReadUChar() != 0;
                case "short": return BitConverter.ToInt16(ReadBytes(2), 0);
                case "ushort": return ReadUShort();
                case "int": return BitConverter.ToInt32(ReadBytes(4), 0);
                case "uint": return BitConverter.ToUInt32(ReadBytes(4), 0);
                case "long": return BitConverter.ToInt64(ReadBytes(8), 0);
                case "ulong": return BitConverter.ToUInt64(ReadBytes(8), 0);
                case "float": return BitConverter.ToSingle(ReadBytes(4), 0);
                case "double": return BitConverter.ToDouble(ReadBytes(8), 0);
                // The ushort length is read first and then that many bytes. For example, a length
                // of 3 followed by the bytes of "abc" gives "abc", and a length of 0 gives "". A
                // string is therefore at most 65535 bytes.
                case "string": return Encoding.UTF8.GetString(ReadBytes(ReadUShort()));
                default: throw new JalbeRixException("Unknown field type " + type);
            }
        }

        public void Write(string type, object value)
        {
            byte[] bytes;
            switch (type)
            {
                // A null value writes zero or false or an empty string. Convert throws
                // OverflowException for a value out of range, such as 300 for a byte.
                case "byte": bytes = new byte[] { Convert.ToByte(value ?? 0) }; break;
                case "bool": bytes = new byte[] { (byte)(Convert.ToBoolean(value ?? false) ? 1 : 0) }; break;
                case "short": bytes = BitConverter.GetBytes(Convert.ToInt16(value ?? 0)); break;
                case "ushort": bytes = BitConverter.GetBytes(Convert.ToUInt16(value ?? 0)); break;
                case "int": bytes = BitConverter.GetBytes(Convert.ToInt32(value ?? 0)); break;
                case "uint": bytes = BitConverter.GetBytes(Convert.ToUInt32(value ?? 0)); break;
                case "long": bytes = BitConverter.GetBytes(Convert.ToInt64(value ?? 0)); break;
                case "ulong": bytes = BitConverter.GetBytes(Convert.ToUInt64(value ?? 0)); break;
                case "float": bytes = BitConverter.GetBytes(Convert.ToSingle(value ?? 0)); break;
                case "double": bytes = BitConverter.GetBytes(Convert.ToDouble(value ?? 0)); break;
                case "string":
                    // The prefix counts UTF-8 bytes, not characters, so "é" writes a length of 2.
                    bytes = Encoding.UTF8.GetBytes(Convert.ToString(value ?? ""));
                    WriteUShort((ushort)bytes.Length);
                    break;
                default: throw new JalbeRixException("Unknown field type " + type);
            }
            // Bytes go in at the current Position, so writing after a seek overwrites existing
            // bytes rather than appending.
            _Stream.Write(bytes, 0, bytes.Length);
        }
    }
}
