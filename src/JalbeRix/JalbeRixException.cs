using System;

namespace JalbeRix
{
    /// <summary>
    /// An error raised by the framework.
    /// </summary>
    public class JalbeRixException : Exception
    {
        public JalbeRixException(string message) : base(message)
        {
        }
    }
}
