// Stand-in for Unity, not Unity: WWW downloads in the background, http(s) through HttpClient
// and file:// from disk.
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine {

    public class WWW : IDisposable {
        private static readonly HttpClient client = new HttpClient();
        private readonly CancellationTokenSource cancel = new CancellationTokenSource();
        private readonly Task download;

        public WWW(string url) {
            bytes = new byte[0];
            download = Task.Run(() => Download(url));
        }

        public bool isDone { get { return download.IsCompleted; } }

        /// <summary>
        /// Null on success, else the reason, e.g. "404 Not Found".
        /// </summary>
        public string error { get; private set; }

        public byte[] bytes { get; private set; }

        /// <summary>
        /// A new texture of the downloaded bytes; 8x8 when they are no image.
        /// </summary>
        public Texture2D texture {
            get {
                var result = new Texture2D(2, 2);
                result.LoadImage(bytes);
                return result;
            }
        }

        private async Task Download(string url) {
            try {
                if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) {
                    bytes = File.ReadAllBytes(new Uri(url).LocalPath);
                    return;
                }
                using (var response = await client.GetAsync(url, cancel.Token)) {
                    if (!response.IsSuccessStatusCode) {
                        error = (int)response.StatusCode + " " + response.ReasonPhrase;
                        return;
                    }
                    bytes = await response.Content.ReadAsByteArrayAsync(cancel.Token);
                }
            }
            catch (Exception e) {
                error = e.Message;
            }
        }

        public void Dispose() {
            cancel.Cancel();
        }
    }
}
