using System;
using System.IO;

namespace JalbeRix
{
    /// <summary>
    /// A packet: its head params and its body. On the wire: ushort length of what follows, byte n
    /// (at most 3 head bytes), the n head bytes, then the body; head params beyond the third lead
    /// the body.
    /// </summary>
    public class NetWorkPacket
    {
        public const int WireHeadCount = 3;

        public NetWorkHead Head { get; } = new NetWorkHead();

        public NetWorkStream Stream { get; } = new NetWorkStream();

        public ulong HeadFullNumber
        {
            get { return Head.FullNumber; }
        }

        /// <summary>
        /// The count of sub-head bytes that lead the body.
        /// </summary>
        public int SubHeadLength
        {
            get { return Math.Max(0, Head.ParamCount - WireHeadCount); }
        }

        /// <summary>
        /// Puts the stream after the sub-head bytes, at the first field.
        /// </summary>
        public void ResetRead()
        {
            Stream.Position = SubHeadLength;
        }

        public byte[] ToBytes()
        {
            int n = Math.Min(Head.ParamCount, WireHeadCount);
            byte[] body = Stream.ToArray();
            MemoryStream ms = new MemoryStream();
            ms.Write(BitConverter.GetBytes((ushort)(1 + n + body.Length)), 0, 2);
            ms.WriteByte((byte)n);
            for (int i = 0; i < n; i++)
            {
                ms.WriteByte(Head[i]);
            }
            ms.Write(body, 0, body.Length);
            return ms.ToArray();
        }

        /// <summary>
        /// Makes a packet from what follows the length on the wire.
        /// </summary>
        public static NetWorkPacket FromBytes(byte[] data)
        {
            NetWorkPacket packet = new NetWorkPacket();
            int n = data[0];
            for (int i = 0; i < n; i++)
            {
                packet.Head.AddParam(data[1 + i]);
            }
            packet.Stream.SetData(data.AsSpan(1 + n).ToArray());
            return packet;
        }
    }
}
