using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace JalbeRix
{
    /// <summary>
    /// Downloads one URL at a time over HTTP in the background and writes it to its path. Its
    /// events are raised on the download's thread.
    /// </summary>
    public class HttpDownloadAgentHelper
    {
        private static readonly HttpClient _Client = new HttpClient();

        public event EventHandler<DownloadAgentHelperStartTransEventArgs> DownloadAgentHelperStartTrans;
        public event EventHandler<DownloadAgentHelperCompleteEventArgs> DownloadAgentHelperComplete;
        public event EventHandler<DownloadAgentHelperErrorEventArgs> DownloadAgentHelperError;

        public void Download(string path, string url)
        {
            Task.Run(() => Run(path, url));
        }

        private async Task Run(string path, string url)
        {
            long code = 0;
            try
            {
                using (HttpResponseMessage response = await _Client.GetAsync(url))
                {
                    code = (long)response.StatusCode;
                    if (!response.IsSuccessStatusCode)
                    {
                        DownloadAgentHelperError?.Invoke(this, new DownloadAgentHelperErrorEventArgs(code, response.ReasonPhrase));
                        return;
                    }
                    byte[] bytes = await response.Content.ReadAsByteArrayAsync();
                    DownloadAgentHelperStartTrans?.Invoke(this, new DownloadAgentHelperStartTransEventArgs(bytes.Length));
                    Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
                    File.WriteAllBytes(path, bytes);
                    DownloadAgentHelperComplete?.Invoke(this, new DownloadAgentHelperCompleteEventArgs(bytes.Length));
                }
            }
            catch (Exception e)
            {
                DownloadAgentHelperError?.Invoke(this, new DownloadAgentHelperErrorEventArgs(code, e.Message));
            }
        }
    }
}
