using System.IO;
using System.IO.Compression;
using LuaInterface;

namespace JalbeRix
{
    public static class JalbeRixUtils
    {
        /// <summary>
        /// Inflates the zlib body of a compressed game packet in place; the sub-head bytes before it stay.
        /// </summary>
        public static void DecompressGameBuff(NetWorkPacket packet)
        {
            byte[] data = packet.Stream.ToArray();
            int start = packet.SubHeadLength;
            MemoryStream body = new MemoryStream();
            body.Write(data, 0, start);
            using (ZLibStream zlib = new ZLibStream(new MemoryStream(data, start, data.Length - start), CompressionMode.Decompress))
            {
                zlib.CopyTo(body);
            }
            packet.Stream.SetData(body.ToArray());
        }

        /// <summary>
        /// Calls the bound table's Lua function of that name, if it has one, with the table first.
        /// </summary>
        internal static void CallLuaHandler(LuaTable table, string name, params object[] args)
        {
            LuaFunction func = table == null ? null : table.GetLuaFunction(name);
            if (func == null)
            {
                return;
            }
            object[] callArgs = new object[args.Length + 1];
            callArgs[0] = table;
            args.CopyTo(callArgs, 1);
            func.LazyCall(callArgs);
            func.Dispose();
        }
    }
}
