/*
 * Defines the argument objects for download agent helper events, all derived from one abstract
 * base. The start and complete events each carry a length, and the error event carries a response
 * code and a message.
 */
namespace JalbeRix
{
    /// <summary>
    /// 下载事件基类
    /// </summary>
    public abstract class DownloadAgentHelperEventArgs : System.EventArgs
    {
        /// <summary>
        /// 初始化下载事件基类的新实例。
        /// </summary>
        public DownloadAgentHelperEventArgs()
        {
        }
    }

    /// <summary>
    /// 下载开始事件
    /// </summary>
    public sealed class DownloadAgentHelperStartTransEventArgs : DownloadAgentHelperEventArgs
    {
        /// <summary>
        /// A zero or negative length throws JalbeRixException, so handlers can rely on Length being
        /// positive.
        /// </summary>
        public DownloadAgentHelperStartTransEventArgs(int length)
        {
            if (length <= 0)
            {
                throw new JalbeRixException("Length is invalid.");
            }

            Length = length;
        }

        public int Length { get; private set; }
    }

    /// <summary>
    /// 下载完成事件
    /// </summary>
    public sealed class DownloadAgentHelperCompleteEventArgs : DownloadAgentHelperEventArgs
    {
        /// <summary>
        /// Same positive-length rule as the start event.
        /// </summary>
        public DownloadAgentHelperCompleteEventArgs(int length)
        {
            if (length <= 0)
            {
                throw new JalbeRixException("Length is invalid.");
            }

            Length = length;
        }

        public int Length { get; private set; }
    }

    /// <summary>
    /// 下载错误事件
    /// </summary>
    public sealed class DownloadAgentHelperErrorEventArgs : DownloadAgentHelperEventArgs
    {
        /// <summary>
        /// The code and the message are stored without checks, so the message may be null.
        /// </summary>
        public DownloadAgentHelperErrorEventArgs(long code, string errorMessage)
        {
            ResponseCode = code;
            ErrorMessage = errorMessage;
        }

        public string ErrorMessage { get; private set; }

        public long ResponseCode { get; private set; }
    }
}
