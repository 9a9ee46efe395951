using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading.Tasks;
using LuaInterface;
using UnityEngine;

namespace JalbeRix
{
    /// <summary>
    /// Owns the protocol rules, the bound Lua handler and the channels to the game server. Each
    /// channel connects and receives in the background; whole packets are read into Lua on the
    /// main thread in Update.
    /// </summary>
    public class NetWorkManager : JalbeRixManager
    {
        private readonly Dictionary<byte, NetWorkChannel> _Channels = new Dictionary<byte, NetWorkChannel>();
        private NetWorkLuaHandler _LuaHandler;

        public NetWorkRuleManager RuleManager { get; } = new NetWorkRuleManager();

        public void LoadProto()
        {
            RuleManager.ClearProto();
            RuleManager.ParserFile();
        }

        public void CreateNetWorkChannelAndConnect(string ip, int port, byte channel)
        {
            DestroyNetWorkChannel(channel);
            _Channels[channel] = new NetWorkChannel(ip, port);
        }

        public void DestroyNetWorkChannel(byte channel)
        {
            NetWorkChannel old;
            if (_Channels.TryGetValue(channel, out old))
            {
                old.Close();
                _Channels.Remove(channel);
            }
        }

        public NetWorkLuaHandler BindHandler(LuaTable handle)
        {
            _LuaHandler = new NetWorkLuaHandler(handle);
            return _LuaHandler;
        }

        public bool BindRecvTable(LuaTable protoTable, ulong key)
        {
            return RuleManager.BindRecvTable(protoTable, key);
        }

        public bool BindRecvTableGame(LuaTable protoTable, int gameidx, ushort btcmd)
        {
            return RuleManager.BindRecvTableGame(protoTable, gameidx, btcmd);
        }

        /// <summary>
        /// Builds a packet from the Lua table by its rule and writes it on the channel.
        /// </summary>
        public bool Send(byte channel, LuaTable data)
        {
            NetWorkChannel target;
            if (!_Channels.TryGetValue(channel, out target))
            {
                Debug.LogError("Send on a closed channel " + channel);
                return false;
            }
            NetWorkPacket packet = new NetWorkPacket();
            if (!RuleManager.WritePacket(data, packet))
            {
                return false;
            }
            target.Send(packet.ToBytes());
            return true;
        }

        internal override void Update(float elapseSeconds, float realElapseSeconds)
        {
            foreach (NetWorkChannel channel in new List<NetWorkChannel>(_Channels.Values))
            {
                string error;
                while (channel.Errors.TryDequeue(out error))
                {
                    Debug.LogError(error);
                }
                NetWorkPacket packet;
                while (_LuaHandler != null && channel.Packets.TryDequeue(out packet))
                {
                    RuleManager.ReadPacket(_LuaHandler, packet);
                }
            }
        }

        internal override void Shutdown()
        {
            foreach (byte channel in new List<byte>(_Channels.Keys))
            {
                DestroyNetWorkChannel(channel);
            }
        }

        /// <summary>
        /// One TCP connection: connects and receives whole packets in the background.
        /// </summary>
        private class NetWorkChannel
        {
            private readonly TcpClient _Client = new TcpClient();
            private readonly Task _Connect;

            public readonly ConcurrentQueue<NetWorkPacket> Packets = new ConcurrentQueue<NetWorkPacket>();
            public readonly ConcurrentQueue<string> Errors = new ConcurrentQueue<string>();

            public NetWorkChannel(string ip, int port)
            {
                _Connect = _Client.ConnectAsync(ip, port);
                Task.Run(Receive);
            }

            private async Task Receive()
            {
                try
                {
                    await _Connect;
                    NetworkStream stream = _Client.GetStream();
                    byte[] length = new byte[2];
                    while (true)
                    {
                        await stream.ReadExactlyAsync(length, 0, 2);
                        byte[] data = new byte[BitConverter.ToUInt16(length, 0)];
                        await stream.ReadExactlyAsync(data, 0, data.Length);
                        Packets.Enqueue(NetWorkPacket.FromBytes(data));
                    }
                }
                catch (Exception e)
                {
                    if (_Client.Client != null)
                    {
                        Errors.Enqueue("NetWork channel closed: " + e.Message);
                    }
                }
            }

            public void Send(byte[] bytes)
            {
                try
                {
                    _Connect.Wait();
                    _Client.GetStream().Write(bytes, 0, bytes.Length);
                }
                catch (Exception e) when (e is AggregateException || e is IOException || e is InvalidOperationException)
                {
                    Errors.Enqueue("NetWork send failed: " + e.Message);
                }
            }

            public void Close()
            {
                _Client.Close();
            }
        }
    }
}
