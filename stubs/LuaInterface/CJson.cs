// Replacement of ToLua's cjson module on KeraLua: encode and decode hand on to System.Text.Json.
using System;
using System.IO;
using System.Text.Json;
using KeraLua;

namespace LuaInterface
{
    internal static class CJson
    {
        internal static int Encode(IntPtr L)
        {
            try
            {
                Lua lua = Lua.FromIntPtr(L);
                MemoryStream ms = new MemoryStream();
                using (Utf8JsonWriter writer = new Utf8JsonWriter(ms))
                {
                    Write(writer, lua, 1, 0);
                }
                lua.PushBuffer(ms.ToArray());
                return 1;
            }
            catch (Exception e)
            {
                return LuaDLL.toluaL_exception(L, e);
            }
        }

        private static void Write(Utf8JsonWriter writer, Lua lua, int index, int depth)
        {
            index = lua.AbsIndex(index);
            switch (lua.Type(index))
            {
                case LuaType.Nil:
                    writer.WriteNullValue();
                    break;
                case LuaType.Boolean:
                    writer.WriteBooleanValue(lua.ToBoolean(index));
                    break;
                case LuaType.Number:
                    if (lua.IsInteger(index))
                    {
                        writer.WriteNumberValue(lua.ToInteger(index));
                    }
                    else
                    {
                        writer.WriteNumberValue(lua.ToNumber(index));
                    }
                    break;
                case LuaType.String:
                    writer.WriteStringValue(ToLua.ToStr(lua, index));
                    break;
                case LuaType.Table:
                    if (depth > 1000)
                    {
                        throw new LuaException("Cannot serialise, excessive nesting (1001)");
                    }
                    long length = lua.RawLen(index);
                    long count = 0;
                    lua.PushNil();
                    while (lua.Next(index))
                    {
                        count++;
                        lua.Pop(1);
                    }
                    // A table with holes, such as {1, nil, 3}, has fewer pairs than its length and
                    // is written as an object with keys "1" and "3". lua-cjson writes it as
                    // [1,null,3].
                    if (length > 0 && count == length)
                    {
                        writer.WriteStartArray();
                        for (long i = 1; i <= length; i++)
                        {
                            lua.RawGetInteger(index, i);
                            Write(writer, lua, -1, depth + 1);
                            lua.Pop(1);
                        }
                        writer.WriteEndArray();
                        break;
                    }
                    writer.WriteStartObject();
                    lua.PushNil();
                    while (lua.Next(index))
                    {
                        writer.WritePropertyName(lua.Type(-2) == LuaType.Number
                            ? (lua.IsInteger(-2) ? lua.ToInteger(-2).ToString() : lua.ToNumber(-2).ToString(System.Globalization.CultureInfo.InvariantCulture))
                            : ToLua.ToStr(lua, -2));
                        Write(writer, lua, -1, depth + 1);
                        lua.Pop(1);
                    }
                    writer.WriteEndObject();
                    break;
                default:
                    throw new LuaException("Cannot serialise " + lua.TypeName(index) + ": type not supported");
            }
        }

        internal static int Decode(IntPtr L)
        {
            try
            {
                Lua lua = Lua.FromIntPtr(L);
                using (JsonDocument doc = JsonDocument.Parse(ToLua.CheckByteBuffer(L, 1)))
                {
                    Push(lua, doc.RootElement);
                }
                return 1;
            }
            catch (Exception e)
            {
                return LuaDLL.toluaL_exception(L, e);
            }
        }

        private static void Push(Lua lua, JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    lua.NewTable();
                    foreach (JsonProperty property in element.EnumerateObject())
                    {
                        Push(lua, property.Value);
                        lua.SetField(-2, property.Name);
                    }
                    break;
                case JsonValueKind.Array:
                    lua.NewTable();
                    int i = 0;
                    foreach (JsonElement item in element.EnumerateArray())
                    {
                        Push(lua, item);
                        lua.RawSetInteger(-2, ++i);
                    }
                    break;
                case JsonValueKind.String:
                    LuaDLL.lua_pushstring(lua.Handle, element.GetString());
                    break;
                case JsonValueKind.Number:
                    if (element.TryGetInt64(out long n))
                    {
                        lua.PushInteger(n);
                    }
                    else
                    {
                        lua.PushNumber(element.GetDouble());
                    }
                    break;
                case JsonValueKind.True:
                case JsonValueKind.False:
                    lua.PushBoolean(element.GetBoolean());
                    break;
                default:
                    // JSON null becomes nil here, so an object field holding null is left out of
                    // the table. lua-cjson gives the cjson.null light userdata instead.
                    lua.PushNil();
                    break;
            }
        }
    }
}
