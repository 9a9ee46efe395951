/*
 * Declares an empty public class with no fields or methods.
 */
using LuaInterface;


public class BufferWrap
{
}
