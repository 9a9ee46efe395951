/*
 * Drives NetWorkManager end to end over a loopback TCP socket. Each test opens a listener, has the
 * game connect to it as connection 1, and binds Lua tables from the tests.net module. It then
 * writes framed packets from the server side and checks the fields that land in those tables, or
 * reads back the bytes that Send puts on the wire. All packets share one framing, built by Write
 * and Text, and each test disconnects connection 1 before the server socket is disposed.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using JalbeRix;
using LuaInterface;
using Xunit;

namespace Game.Tests
{
    public class NetWorkTests
    {
        /// <summary>
        /// These are bind keys whose top three bytes mirror the head bytes the tests write. Login
        /// goes with head {1,1,1} and GameRoot with {2,1,1}. Score goes with {1,2,1} followed by 07
        /// and 05, which are the first two body bytes of the score packet in the five-field test.
        /// </summary>
        private const ulong Login = 0x0101010000000003UL;
        private const ulong Score = 0x0102010705000005UL;
        private const ulong GameRoot = 0x0201010000000003UL;

        private static NetWorkManager Manager
        {
            get { return JalbeRixEntry.GetManager<NetWorkManager>(); }
        }

        /// <summary>The stand-in game server's side of a fresh connection, with the tables bound.</summary>
        private static TcpClient Connect(out LuaTable net)
        {
            // Resetting the module first gives each test fresh tables, so a value left by an
            // earlier test cannot satisfy a later Until check.
            net = (LuaTable)Game.Call(Game.Module("tests.net"), "reset")[0];
            // Port 0 lets the OS choose a free loopback port, which is read back below for
            // ConnectServer.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // BindRecvTable reports false for a key with no rule, as the last test shows, so rules
            // are loaded before any table is bound.
            GameLuaWrappers.ReLoadProto();
            GameLuaWrappers.ConnectServer("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port, 1);
            // Accept blocks until ConnectServer's connection arrives. Stopping the listener
            // afterwards leaves the accepted socket open.
            TcpClient server = listener.AcceptTcpClient();
            listener.Stop();
            GameLuaWrappers.BindNetWorkHandler((LuaTable)net["handler"]);
            Assert.True(GameLuaWrappers.BindRecvTable((LuaTable)net["login"], Login));
            Assert.True(GameLuaWrappers.BindRecvTable((LuaTable)net["score"], Score));
            return server;
        }

        private static void Write(TcpClient server, byte[] head, byte[] body)
        {
            // Byte 0 counts every byte after the first two (the head-length byte, the head and the
            // body), byte 1 is zero and byte 2 is the head length. For head {1,1,1} and a 9-byte
            // body the frame starts 13, 0, 3. The (byte) cast only holds counts up to 255.
            byte[] packet = new byte[] { (byte)(1 + head.Length + body.Length), 0, (byte)head.Length }.Concat(head).Concat(body).ToArray();
            server.GetStream().Write(packet, 0, packet.Length);
        }

        private static byte[] Text(string s)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(s);
            // A string is a 2-byte length from BitConverter, in machine byte order, followed by
            // the UTF-8 bytes. "hé" encodes to 3 bytes, so it takes 5 in all.
            return BitConverter.GetBytes((ushort)bytes.Length).Concat(bytes).ToArray();
        }

        private static byte[] Read(TcpClient server, int count)
        {
            byte[] bytes = new byte[count];
            // The timeout turns missing bytes into a failure after 5 s instead of a hang, and
            // ReadExactly throws if the stream ends first.
            server.GetStream().ReadTimeout = 5000;
            server.GetStream().ReadExactly(bytes, 0, count);
            return bytes;
        }

        [Fact]
        public void APlazaPacketFillsTheBoundTable()
        {
            using (TcpClient server = Connect(out LuaTable net))
            {
                // The login body is int id 7 (4 bytes) followed by the string "ab".
                Write(server, new byte[] { 1, 1, 1 }, BitConverter.GetBytes(7).Concat(Text("ab")).ToArray());
                // Delivery happens after the write returns, so the test waits until the module
                // records a packet.
                Game.Until(() => net["last"] != null);
                LuaTable login = (LuaTable)net["login"];
                // The test expects the id back as a long.
                Assert.Equal(7L, login["id"]);
                Assert.Equal("ab", login["name"]);
                Assert.Equal(new object[] { "start,end", true }, Game.Call(Game.Module("tests.net"), "delivered", "login"));
                GameLuaWrappers.DisConnectServer(1);
            }
        }

        [Fact]
        public void SendPutsTheRuleBytesOnTheWire()
        {
            using (TcpClient server = Connect(out LuaTable net))
            {
                Assert.True(Manager.Send(1, (LuaTable)net["send"]));
                // 13 = 1 + 3 head bytes + 4 bytes of int 258 + 5 bytes of "hé" with its prefix.
                byte[] expected = new byte[] { 13, 0, 3, 1, 1, 1 }.Concat(BitConverter.GetBytes(258)).Concat(Text("hé")).ToArray();
                Assert.Equal(expected, Read(server, expected.Length));
                GameLuaWrappers.DisConnectServer(1);
                // Once connection 1 is closed, Send must report false.
                Assert.False(Manager.Send(1, (LuaTable)net["send"]));
            }
        }

        [Fact]
        public void AFiveFieldRuleIsReadThroughItsParentsSubHeadBytes()
        {
            using (TcpClient server = Connect(out LuaTable net))
            {
                // The parent three-field key for head {1,2,1} is bound first, and the score rule
                // is reached through it.
                Assert.True(GameLuaWrappers.BindRecvTable((LuaTable)net["gameRoot"], 0x0102010000000003UL));
                // Sub-head bytes 7, 6 match no rule, so the packet is dropped with a log line
                // naming param 6.
                Write(server, new byte[] { 1, 2, 1 }, new byte[] { 7, 6 });
                // Sub-head bytes 7, 5 select the score rule. The rest is uint 99, then a byte 1
                // that is read back as true.
                Write(server, new byte[] { 1, 2, 1 }, new byte[] { 7, 5 }.Concat(BitConverter.GetBytes(99u)).Concat(new byte[] { 1 }).ToArray());
                Game.Until(() => net["last"] != null);
                Assert.True(Game.Logged("No rule find Next RootID=1,MainID=2,SubID=1,param=6"));
                Assert.Equal(new object[] { "start,end", true }, Game.Call(Game.Module("tests.net"), "delivered", "score"));
                LuaTable score = (LuaTable)net["score"];
                Assert.Equal(99L, score["score"]);
                Assert.Equal(true, score["ok"]);
                GameLuaWrappers.DisConnectServer(1);
            }
        }

        [Fact]
        public void GamePacketsPlainAndCompressedReachTheGameTable()
        {
            using (TcpClient server = Connect(out LuaTable net))
            {
                NetWorkRuleManager rules = Manager.RuleManager;
                Assert.True(rules.ParserGameProto("1,game1"));
                Assert.True(rules.ParserGameHead("2,1,1"));
                // The same head layout is registered twice: 2,1,1 as a plain game head and 2,2,1
                // as a compressed one.
                Assert.True(rules.ParserGameCompHead("2,2,1"));
                rules.GameType = 1;
                // The value 4 is rejected and logged, which leaves GameType at 1.
                rules.GameType = 4;
                Assert.Equal(1, rules.GameType);
                Assert.True(Game.Logged("Change GameType Error"));
                Assert.True(GameLuaWrappers.BindRecvTable((LuaTable)net["gameRoot"], GameRoot));
                Assert.True(GameLuaWrappers.BindRecvTable((LuaTable)net["gameRoot"], 0x0202010000000003UL));
                // The game table is bound for game 1 with 5, the value written as the leading
                // ushort of each game body below.
                Assert.True(GameLuaWrappers.BindRecvTableGame((LuaTable)net["game"], 1, 5));
                LuaTable game = (LuaTable)net["game"];

                // The body is ushort 5, short -2 and the string "z", framed the same way as the
                // plaza packets.
                Write(server, new byte[] { 2, 1, 1 }, BitConverter.GetBytes((ushort)5).Concat(BitConverter.GetBytes((short)-2)).Concat(Text("z")).ToArray());
                Game.Until(() => "z".Equals(game["who"]));
                Assert.Equal(-2L, game["hp"]);

                MemoryStream packed = new MemoryStream();
                // leaveOpen keeps packed usable after the zlib stream is disposed, and disposing
                // flushes the compressed data before ToArray.
                using (ZLibStream zlib = new ZLibStream(packed, CompressionLevel.Optimal, true))
                {
                    zlib.Write(BitConverter.GetBytes((ushort)5).Concat(BitConverter.GetBytes((short)9)).Concat(Text("c")).ToArray());
                }
                Write(server, new byte[] { 2, 2, 1 }, packed.ToArray());
                Game.Until(() => "c".Equals(game["who"]));
                Assert.Equal(9L, game["hp"]);

                Assert.True(Manager.Send(1, (LuaTable)net["sendGame"]));
                // 11 = 1 + 3 head bytes + 2 (ushort 5) + 2 (short -2) + 3 ("z" with its prefix).
                byte[] expected = new byte[] { 11, 0, 3, 2, 1, 1, 5, 0 }.Concat(BitConverter.GetBytes((short)-2)).Concat(Text("z")).ToArray();
                Assert.Equal(expected, Read(server, expected.Length));
                GameLuaWrappers.DisConnectServer(1);
            }
        }

        [Fact]
        public void UnknownHeadsAreDroppedAndMalformedLinesSkipped()
        {
            using (TcpClient server = Connect(out LuaTable net))
            {
                Assert.True(Game.Logged("Parser Head Rule Error, Line : 6"));
                Assert.True(Game.Logged("Parser Head Rule Error, Line : 7"));
                // No rule exists for head {1,3,1}, so the bind fails.
                Assert.False(GameLuaWrappers.BindRecvTable((LuaTable)net["login"], 0x0103010000000003UL));
                Write(server, new byte[] { 9, 9, 9 }, new byte[] { 1 });
                // A valid login after the unknown packet shows that the unknown one was dropped
                // without breaking the stream.
                Write(server, new byte[] { 1, 1, 1 }, BitConverter.GetBytes(1).Concat(Text("x")).ToArray());
                Game.Until(() => net["last"] != null);
                Assert.True(Game.Logged("No rule find RootID=9,MainID=9,SubID=9"));
                Assert.Equal("start,end", Game.Call(Game.Module("tests.net"), "delivered", "login")[0]);
                GameLuaWrappers.DisConnectServer(1);
            }
        }
    }
}
