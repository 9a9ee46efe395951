/*
 * Loads encrypted protocol description files from an asset bundle and turns them into NetWorkRule
 * lookup tables that carry packets between the network layer and Lua tables. ParserFile reads the
 * index file, and ParserPlazaProto fills _DicRuls, keyed by a packed 64-bit head. ParserGameProto
 * fills per-game tables keyed by a 16-bit btCmd, and ParserGameHead and ParserGameCompHead record
 * which heads carry game bodies. Lua attaches result tables with the BindRecvTable methods. After
 * that, WritePacket encodes outgoing tables and ReadPacket decodes incoming packets: it follows
 * extra sub-head bytes and sends game heads to the table for the current GameType. ClearProto
 * drops all of this, including the cached bundle.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Text.RegularExpressions;
using JalbeRix;
using LuaInterface;
using System;

namespace JalbeRix
{
    public class NetWorkRuleManager
    {
        ///默认规则
        private Dictionary<ulong, NetWorkRule> _DicRuls = null ;
        ///动态加载Game规则
        private Dictionary<int, Dictionary<ushort, NetWorkRule>> _DicGameRuls = null;

        /// <summary>
        /// Packed head whose packets carry a game body keyed by btCmd. It stays 0 until
        /// ParserGameHead sets it, and ClearProto resets it to 0.
        /// </summary>
        private ulong _GameHead;
        /// <summary>
        /// Like _GameHead, but bodies pass through JalbeRixUtils.DecompressGameBuff before reading.
        /// </summary>
        private ulong _GameCompHead;
        /// <summary>
        /// Selects the table in _DicGameRuls that is used for game packets in both directions. It
        /// starts at 1 and can only be changed to an index that is already loaded.
        /// </summary>
        private int _GameType;
        // AB包资源
        private AssetBundle _abundle;

        /// <summary>
        /// 默认规则
        /// </summary>
        public NetWorkRuleManager()
        {
            _DicRuls = new Dictionary<ulong, NetWorkRule>();
            _DicGameRuls = new Dictionary<int, Dictionary<ushort, NetWorkRule>>();
            _GameType = 1;
            _abundle = null;
        }
        
        public string GetProtoString(string filename)
        {
            bool isFromStream = false;
            string path = "";
            // The bundle copied to persistentDataPath is used only when the IsInitCopy preference
            // is 1 and both the bundle and its manifest file exist. Otherwise the copy in
            // streamingAssets is read.
            if(PlayerPrefs.GetInt("IsInitCopy",0)==1 && File.Exists(Application.persistentDataPath.Replace('\\','/') + "/bundles/proto/proto_root.manifest") && File.Exists(Application.persistentDataPath.Replace('\\','/') + "/bundles/proto/proto_root"))
            {
                path = Application.persistentDataPath.Replace('\\','/') + "/bundles/proto/proto_root";
            }
            else
            {
                isFromStream = true;
                path = Application.streamingAssetsPath.Replace('\\','/') + "/bundles/proto/proto_root";
            }
            // The decrypted bundle is loaded once and kept in _abundle, so later calls only look
            // up assets until ClearProto unloads it.
            if (_abundle == null)
            {
                if(isFromStream)
                {
                    var www = new WWW(path);
                    while(!www.isDone)
                    {

                    }
                    Cryptor crypt = new Cryptor();
                    // The bundle bytes are stored encrypted and must pass through Cryptor.Decrypt
                    // before Unity can load them from memory.
                    _abundle = AssetBundle.LoadFromMemory(crypt.Decrypt(www.bytes));
                    www.Dispose();
                }
                else
                {
                    byte[] data = File.ReadAllBytes(path);
                    Cryptor crypt = new Cryptor();
                    _abundle = AssetBundle.LoadFromMemory(crypt.Decrypt(data));
                }
            }
            // A missing asset gives an empty string rather than null, and the parsers treat that
            // as a file with no lines.
            if(!_abundle.Contains(filename))
            {
                return "";
            }
            TextAsset ta = _abundle.LoadAsset<TextAsset>("Assets/Res/proto/" + filename + ".bytes");
            if (ta != null)
            {
                return ta.text;
            }
            return "";
        }


        public int GameType
        {
            get
            {
                return _GameType;
            }
            set
            {
                // Only indices already loaded by ParserGameProto are accepted, so the game lookups
                // keyed by _GameType find a table. Any other value is logged and ignored.
                if (_DicGameRuls.ContainsKey(value))
                {
                    _GameType = value;
                }
                else
                {
                    Debug.LogError("Change GameType Error");
                }

            }
        }

        /// <summary>
        /// 清除自身
        /// </summary>
        public void ClearProto()
        {
            // Unload(true) also destroys assets already loaded from the bundle. Every table and
            // head then returns to its constructor state, so parsing must run again before packets
            // can be read or written.
            if (_abundle != null)
            {
              _abundle.Unload(true); 
              _abundle = null;
            }
            _DicRuls.Clear();
            _DicGameRuls.Clear();
            _GameType = 1;
            _GameHead = 0;
            _GameCompHead = 0;
        }

        /// <summary>
        /// 绑定收包Table
        /// </summary>
        public bool BindRecvTable(LuaTable protoTable ,ulong key)
        {
            NetWorkRule rule = null;
            // Binding works only for heads registered by ParserPlazaProto. ReadPacket drops any
            // packet whose rule has no bound table.
            if(!_DicRuls.TryGetValue(key,out rule))
            {
                Debug.LogWarning(string.Format("BindRule not exist key={0}",key));
                return false;
            }
            rule.LuaTable = protoTable;
            return true;
        }

        public bool BindRecvTableGame(LuaTable protoTable, int gameidx, ushort btcmd)
        {
            NetWorkRule rule = null;
            // Indexing _DicGameRuls throws KeyNotFoundException when gameidx was never loaded.
            // Only a missing btcmd is logged and returns false.
            if (!_DicGameRuls[gameidx].TryGetValue(btcmd, out rule))
            {
                Debug.LogError(string.Format("BindGameRule not exist gameidx = {0},btCmd = {1}",gameidx ,btcmd));
                return false;
            }
            rule.LuaTable = protoTable;
            return true;
        }

        /// <summary>
        /// 解析协议文件前缀
        /// </summary>
        public void ParserFile()
        {
            // The index file holds one key:value pair per line, and all whitespace is stripped
            // from both parts. For example, " Main : fileA\r" gives Main -> fileA.
            string[] lines = GetProtoString("proto_main").Split('\n');
            Dictionary<string, string> list = new Dictionary<string, string>();
            for (int i = 0; i < lines.Length; i++)
            {
                if (lines[i].Length > 0)
                {
                    var strings = lines[i].Split(':');
                    // A line with no colon or with more than one is logged and skipped. A repeated
                    // key makes Dictionary.Add throw.
                    if (strings.Length != 2)
                    {
                        Debug.LogError("Parser Rule File Error, Line: " + (i + 1));
                        continue;
                    }
                    list.Add(strings[0].Replace("\n", "").Replace(" ", "").Replace("\t", "").Replace("\r", ""),
                        strings[1].Replace("\n", "").Replace(" ", "").Replace("\t", "").Replace("\r", ""));
                }
            }

            string fileValue = null;
            // Only the Main entry is used, and its value names the plaza protocol file.
            if (!list.TryGetValue("Main", out fileValue) || !ParserPlazaProto(fileValue))
            {
                Debug.LogError("Parser Main Error");
            }
        }
        /// <summary>
        /// 解析协议协议文件
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public bool ParserPlazaProto(string filename)
        {
            
            string[] lines = GetProtoString(filename).Split('\n');
            // Each line has the form {name=n,name=n,...}rest. Group 1 holds the sub-head list and
            // group 2 holds the text handed to NetWorkRule.
            Regex ProtoMatch = new Regex(@"\{(.*)\}(.*)");

            for (int i = 0; i < lines.Length; i++)
            {
                if (lines[i].Length > 0)
                {
                    Match protoMatch = ProtoMatch.Match(lines[i]);
                    // A line without braces gives a single empty entry. Its missing '=' value
                    // makes the [1] index throw, and the catch logs the line.
                    var rulemapString = protoMatch.Groups[1].Value.Split(',');
                    if (rulemapString.Length > 0)
                    {
                        //Parser Rule Key
                        ulong head = 0;
                        ulong parentHead = 0;
                        try
                        {
                            // The key packs the segment count into the low bits and segment j into
                            // byte 7-j, so the first segment is the top byte. For example,
                            // {a=1,b=2,c=3} gives 3 | 1<<56 | 2<<48 | 3<<40 = 0x0102030000000003.
                            // parentHead leaves out the last segment, giving 0x0102000000000002.
                            head |= Convert.ToUInt64(rulemapString.Length);
                            parentHead |= Convert.ToUInt64(rulemapString.Length - 1);
                            string[] subheadnames = new string[rulemapString.Length];
                            for (int j = 0; j < rulemapString.Length; j++)
                            {
                                var subheadline = rulemapString[j].Split('=');
                                subheadnames[j] = subheadline[0];
                                ulong number = Convert.ToUInt64(subheadline[1]);
                                head |= number << (7 - j) * 8;
                                if (j < rulemapString.Length - 1)
                                {
                                    parentHead |= number << (7 - j) * 8;
                                }
                            }
                            // A repeated key replaces the earlier rule after a warning, so the
                            // last line wins.
                            if (_DicRuls.ContainsKey(head))
                            {
                                Debug.LogWarning(string.Format("Has Rule! {0}", protoMatch.Groups[1].Value));
                                _DicRuls.Remove(head);
                            }
                            _DicRuls.Add(head, new NetWorkRule(protoMatch.Groups[2].Value, subheadnames));
                            // Heads longer than the wire head get their extra segments from the
                            // packet body. Setting HasNext on the parent tells ReadPacket to read
                            // one more byte. The parent must appear on an earlier line, because it
                            // is looked up while parsing.
                            if (rulemapString.Length > NetWorkPacket.WireHeadCount)
                            {
                                NetWorkRule parentRule = null;
                                if (_DicRuls.TryGetValue(parentHead, out parentRule))
                                {
                                    parentRule.HasNext = true;
                                }
                                else
                                {
                                    Debug.LogError("Parser Head Rule Error,No Parent Line : " + (i + 1));
                                    Debug.LogError(string.Format("Parent = {0:X},head = {1:X}", parentHead, head));
                                }
                            }
                        }
                        catch
                        {
                            Debug.LogError("Parser Head Rule Error, Line : " + (i + 1));
                        }
                    }
                }
            }
            // Errors on single lines are only logged, so the method returns true whenever it
            // finishes.
            return true;
        }

        /// <summary>
        /// 解析游戏协议协议文件
        /// </summary>
        /// <param name="files"></param>
        /// <returns></returns>
        public bool ParserGameProto(string files)
        {
            // files lists entries as gameidx,filename pairs separated by ';', for example
            // "3,fileB;4,fileC".
            var strings = files.Split(';');
            foreach (var str in strings)
            {
                var areas = str.Split(',');
                int gameidx = Convert.ToInt32(areas[0]);
                string gamefilename = GetProtoString(areas[1]);
                // A file with no content leaves any table already stored for that gameidx
                // unchanged.
                if (gamefilename.Length > 0)
                {
                    Dictionary<ushort, NetWorkRule> dic = new Dictionary<ushort, NetWorkRule>();
                    string[] lines = gamefilename.Split('\n');
                    Regex GameProtoMatch = new Regex(@"\{(.*)\}(.*)");
                    for (int i = 0; i < lines.Length; i++)
                    {
                        if (lines[i].Length > 0)
                        {
                            Match gameProtoMatch = GameProtoMatch.Match(lines[i]);
                            // Only the value after '=' inside the braces becomes the btCmd key,
                            // and the name before it is not used.
                            ushort key = Convert.ToUInt16(gameProtoMatch.Groups[1].Value.Split('=')[1]);
                            try
                            {
                                // A repeated btCmd replaces the earlier rule, so the last line
                                // wins.
                                if (dic.ContainsKey(key))
                                {
                                    dic.Remove(key);
                                }
                                dic.Add(key, new NetWorkRule(gameProtoMatch.Groups[2].Value));
                            }
                            catch
                            {
                                Debug.LogError("Parser Game Rule Add Error, Line: " + (i + 1));
                            }
                        }
                    }
                    // The whole table for gameidx is replaced, so commands from an earlier load of
                    // that game are discarded.
                    if (_DicGameRuls.ContainsKey(gameidx))
                    {
                        _DicGameRuls.Remove(gameidx);
                    }
                    _DicGameRuls.Add(gameidx, dic);
                }
            }
            return true;
        }

        /// <summary>
        /// 解析游戏主协议头文件
        /// </summary>
        public bool ParserGameHead(string headstr)
        {
            // Uses the same packing as ParserPlazaProto, so the result can be compared with packet
            // heads. For example, "1,2" gives 2 | 1<<56 | 2<<48 = 0x0102000000000002.
            var subheadnames = headstr.Split(',');
            if (subheadnames.Length == 0)
            {
                return false;
            }
            _GameHead = 0;
            try
            {
                _GameHead |= Convert.ToUInt64(subheadnames.Length);
                for (int j = 0; j < subheadnames.Length; j++)
                {
                    ulong number = Convert.ToUInt64(subheadnames[j]);
                    _GameHead |= number << (7 - j) * 8;
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 解析游戏副主协议头文件
        /// </summary>
        public bool ParserGameCompHead(string headstr)
        {
            // Packs the head the same way as ParserGameHead. Packets whose head equals this value
            // are decompressed before their game body is read.
            var subheadnames = headstr.Split(',');
            if (subheadnames.Length == 0)
            {
                return false;
            }
            _GameCompHead = 0;
            try
            {
                _GameCompHead |= Convert.ToUInt64(subheadnames.Length);
                for (int j = 0; j < subheadnames.Length; j++)
                {
                    ulong number = Convert.ToUInt64(subheadnames[j]);
                    _GameCompHead |= number << (7 - j) * 8;
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Lua写包
        /// </summary>
        /// <param name="data"></param>
        /// <param name="packet"></param>
        /// <returns></returns>
        public bool WritePacket(LuaTable data, NetWorkPacket packet)
        {
            // __ProtoKey holds the head packed the same way as the parser's keys. Convert turns a
            // missing key into 0, which is rejected here.
            ulong head = Convert.ToUInt64(data["__ProtoKey"]);
            if (head == 0)
            {
                Debug.LogError(string.Format("Error proto key ({0:x})",head));
                return false;
            }
            // The head is written into the packet before the rule lookup, so the packet is already
            // changed even when false is returned.
            packet.Head.ParseUInt64(head);
            NetWorkRule rule = null;
            ///查找协议规则
            if (!_DicRuls.TryGetValue(head, out rule))
            {
                Debug.LogError(string.Format("Send no rule find RootID={0},MainID={1},SubID={2}", packet.Head[0], packet.Head[1], packet.Head[2]));
                return false;
            }
            // The game head still needs an entry in _DicRuls, because the lookup above runs first.
            // Its body is then built from the game table instead of the plaza rule.
            if (head == _GameHead)
            {
                return WriteGamePacket(data,packet);
            }
            // For plaza packets, the rule's sub-head bytes are written before the fields taken
            // from the Lua table.
            rule.WriteSubHead(packet);
            rule.ReadTable(data, packet);
            return true;
        }

        /// <summary>
        /// 游戏写包
        /// </summary>
        /// <param name="data"></param>
        /// <param name="packet"></param>
        /// <returns></returns>
        public bool WriteGamePacket(LuaTable data, NetWorkPacket packet)
        {
            NetWorkRule rule = null;
            int gametype = _GameType;
            // btCmd from the Lua table selects the rule in the current game table. It is written
            // as the first ushort of the body, which is the value ReadGamePacket reads first.
            ushort btcmd = Convert.ToUInt16(data["btCmd"]);
            if (!_DicGameRuls[gametype].TryGetValue(btcmd, out rule))
            {
                Debug.LogWarning(string.Format("No rule find Game={0},btCmd={1}", gametype, btcmd));
                return false;
            }
            packet.Stream.WriteUShort(btcmd);
            rule.ReadTable(data, packet);
            return true;
        }

        /// <summary>
        /// 读头部信息
        /// </summary>
        /// <param name="table"></param>
        /// <param name="packet"></param>
        /// <returns></returns>
        public bool ReadHead(LuaTable table, NetWorkPacket packet, NetWorkRule rule)
        {
            // Only checks that the packet head has as many segments as the rule expects.
            if(packet.Head.ParamCount != rule.HeadParamCount)
            {
                Debug.LogError(string.Format("HeadInfo Count Error RootID={0},MainID={1},SubID={2},packetlen={3},rulelen={4}",
                    packet.Head[0],packet.Head[1],packet.Head[2], packet.Head.ParamCount,rule.HeadParamCount));
                return false;
            }
            return true;
        }

        /// <summary>
        /// 读包
        /// </summary>
        /// <param name="packet"></param>
        public void ReadPacket(NetWorkLuaHandler handle, NetWorkPacket packet)
        {
            // HeadFullNumber is the packed key of the wire head, matched against the keys built by
            // the parser.
            ulong head = packet.HeadFullNumber;

            NetWorkRule rule = null;

            if (!_DicRuls.TryGetValue(head, out rule))
            {
                Debug.LogWarning(string.Format("No rule find RootID={0},MainID={1},SubID={2}", packet.Head[0], packet.Head[1], packet.Head[2]));
                return;
            }
            // Without a table bound by BindRecvTable, the packet is dropped.
            if (rule.LuaTable == null)
            {
                Debug.LogWarning(string.Format("No rule LuaTable find RootID={0},MainID={1},SubID={2}", packet.Head[0], packet.Head[1], packet.Head[2]));
                Debug.LogWarning(rule);
                Debug.LogWarning(rule.LuaTable);
                return;
            }

            // Game heads skip the sub-head walk, and the compressed kind is expanded inside
            // ReadGamePacket.
            if (head == _GameHead)
            {

                ReadGamePacket(handle, packet, rule, false);

                return;
            }
            else if (head == _GameCompHead)
            {
                ReadGamePacket(handle, packet, rule, true);
                return;
            }

            // Extra sub-head bytes sit at the start of the body, so reading starts at 0. Each pass
            // adds one byte to the head and looks up the longer key. For example, after 1,2 the
            // byte 5 gives the key of a line {a=1,b=2,c=5}, 0x0102050000000003. The loop ends at a
            // rule without HasNext.
            packet.Stream.Position = 0;
            while (rule.HasNext)
            {
                byte nextSubHead = packet.Stream.ReadUChar();

                packet.Head.AddParam(nextSubHead);

                head = packet.HeadFullNumber;

                // If the longer key has no rule, the packet is dropped with an error.
                if (!_DicRuls.TryGetValue(head, out rule))
                {
                    Debug.LogError(string.Format(
                        "No rule find Next RootID={0},MainID={1},SubID={2},param={3}"
                        , packet.Head[0]
                        , packet.Head[1]
                        , packet.Head[2]
                        , nextSubHead));

                    return;
                }
            }

            ReadPlazaPacket(handle, packet, rule);
        }

        /// <summary>
        /// 读大厅包
        /// </summary>
        /// <param name="packet"></param>
        private void ReadPlazaPacket(NetWorkLuaHandler handle, NetWorkPacket packet, NetWorkRule rule)
        {
            // The handler is notified before the read position is reset and its receive buffer is
            // pointed at the packet stream. rule.WriteTable then decodes the packet, and
            // OnWriteTableEnd receives the rule's Lua table.
            handle.OnWriteTableStart();

            packet.ResetRead();
            handle.RecvBuffer.Reset(packet.Stream);
            rule.WriteTable(packet);
            handle.OnWriteTableEnd(rule.LuaTable);
        }

        
        /// <summary>
        /// 读游戏包
        /// </summary>
        /// <param name="packet"></param>
        private void ReadGamePacket(NetWorkLuaHandler handle,NetWorkPacket packet ,NetWorkRule plazaRule, bool isComp)
        {
            NetWorkRule rule = null;
            handle.OnWriteTableStart();

            // A compressed body is expanded in the packet before reading is reset, so btCmd and
            // the fields come from the expanded data.
            if (isComp)
            {
                JalbeRixUtils.DecompressGameBuff(packet);
            }
            packet.ResetRead();
            handle.RecvBuffer.Reset(packet.Stream);

            int gameType = _GameType;
            // The first ushort of a game body is btCmd, the key into the current GameType's table.
            // The matching rule then decodes the rest.
            ushort btcmd = packet.Stream.ReadUShort();
            if (!_DicGameRuls[gameType].TryGetValue(btcmd, out rule))
            {
                Debug.LogWarning(string.Format("No rule find Game={0},btCmd={1}", gameType, btcmd));
                Debug.LogWarning(packet);
                Debug.LogWarning(packet.Stream.Position);
                return;
            }
            rule.WriteTable(packet);
            handle.OnWriteTableEnd(rule.LuaTable);
        }
    }
}
