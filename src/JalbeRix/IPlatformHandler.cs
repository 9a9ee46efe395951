namespace JalbeRix
{
    /// <summary>
    /// The native side of a platform, which sends its messages to the listener.
    /// </summary>
    public interface IPlatformHandler
    {
        void SetListener(IPlatformListener listener);

        void SendMsgToPlatform(int cmdCode, string jsonData);
    }
}
