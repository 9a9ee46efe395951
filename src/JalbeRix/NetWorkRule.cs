using System;
using System.Collections.Generic;
using LuaInterface;

namespace JalbeRix
{
    /// <summary>
    /// A protocol rule: its sub-head names and its fields, parsed from "name:type,name:type", and
    /// the Lua table bound to receive it.
    /// </summary>
    public class NetWorkRule
    {
        private static readonly HashSet<string> _Types = new HashSet<string> { "byte", "bool", "short", "ushort", "int", "uint", "long", "ulong", "float", "double", "string" };

        private readonly List<KeyValuePair<string, string>> _Fields = new List<KeyValuePair<string, string>>();
        private readonly string[] _SubHeadNames;

        public LuaTable LuaTable { get; set; }

        /// <summary>
        /// True for a parent rule: the next sub-head byte of its packets leads the body.
        /// </summary>
        public bool HasNext { get; set; }

        public int HeadParamCount
        {
            get { return _SubHeadNames.Length; }
        }

        public NetWorkRule(string fields, string[] subHeadNames)
        {
            _SubHeadNames = subHeadNames;
            foreach (string field in fields.Split(','))
            {
                string line = field.Trim();
                if (line.Length == 0)
                {
                    continue;
                }
                string[] pair = line.Split(':');
                if (pair.Length != 2 || !_Types.Contains(pair[1].Trim()))
                {
                    throw new JalbeRixException("Bad rule field: " + line);
                }
                _Fields.Add(new KeyValuePair<string, string>(pair[0].Trim(), pair[1].Trim()));
            }
        }

        public NetWorkRule(string fields) : this(fields, new string[0])
        {
        }

        /// <summary>
        /// Writes the head params beyond the third at the start of the body.
        /// </summary>
        public void WriteSubHead(NetWorkPacket packet)
        {
            for (int j = NetWorkPacket.WireHeadCount; j < packet.Head.ParamCount; j++)
            {
                packet.Stream.WriteUChar(packet.Head[j]);
            }
        }

        /// <summary>
        /// Lua table to packet: writes the table's fields into the body.
        /// </summary>
        public void ReadTable(LuaTable table, NetWorkPacket packet)
        {
            foreach (KeyValuePair<string, string> field in _Fields)
            {
                packet.Stream.Write(field.Value, table[field.Key]);
            }
        }

        /// <summary>
        /// Packet to Lua table: reads the body's fields into the bound table.
        /// </summary>
        public void WriteTable(NetWorkPacket packet)
        {
            foreach (KeyValuePair<string, string> field in _Fields)
            {
                LuaTable[field.Key] = packet.Stream.Read(field.Value);
            }
        }
    }
}
