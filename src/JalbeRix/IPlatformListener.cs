namespace JalbeRix
{
    /// <summary>
    /// Hears a platform's messages, sent from its UI thread or from the main thread.
    /// </summary>
    public interface IPlatformListener
    {
        void OnMsgUIThread(int cmdCode, string jsonData);

        void OnMsgMainThread(int cmdCode, string jsonData);
    }
}
