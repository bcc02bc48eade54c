// Stand-in for the outside HttpClientProgress snippet, written from its callers: downloads a URL
// into a stream and reports progress from 0 to 100, ending with exactly 100.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace HttpClientProgress
{
    public static class HttpClientExtensions
    {
        public static async Task DownloadDataAsync(this HttpClient client, string url, Stream destination, IProgress<float> progress)
        {
            using (HttpResponseMessage response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead))
            {
                response.EnsureSuccessStatusCode();
                long? length = response.Content.Headers.ContentLength;
                using (Stream source = await response.Content.ReadAsStreamAsync())
                {
                    var buffer = new byte[81920];
                    long total = 0;
                    int read;
                    while ((read = await source.ReadAsync(buffer, 0, buffer.Length)) > 0)
                    {
                        await destination.WriteAsync(buffer, 0, read);
                        total += read;
                        if (length > 0 && total < length)
                            progress?.Report(total * 100f / length.Value);
                    }
                }
                progress?.Report(100);
            }
        }
    }
}
