using System.Collections.Generic;

namespace JalbeRix
{
    /// <summary>
    /// The head params of a packet (RootID, MainID, SubID, then sub-heads). Their full number has
    /// the count in the low byte and param j in byte 7-j, as the rule keys do.
    /// </summary>
    public class NetWorkHead
    {
        private readonly List<byte> _Params = new List<byte>();

        public int ParamCount
        {
            get { return _Params.Count; }
        }

        /// <summary>
        /// Param i, or 0 past the count, so logs can always show three.
        /// </summary>
        public byte this[int index]
        {
            get { return index < _Params.Count ? _Params[index] : (byte)0; }
        }

        public void AddParam(byte param)
        {
            _Params.Add(param);
        }

        public void ParseUInt64(ulong key)
        {
            _Params.Clear();
            int count = (int)(key & 0xff);
            for (int j = 0; j < count; j++)
            {
                _Params.Add((byte)(key >> (7 - j) * 8));
            }
        }

        public ulong FullNumber
        {
            get
            {
                ulong number = (ulong)_Params.Count;
                for (int j = 0; j < _Params.Count; j++)
                {
                    number |= (ulong)_Params[j] << (7 - j) * 8;
                }
                return number;
            }
        }
    }
}
