/*
 * Runs an HttpListener on a free loopback port whose background loop answers every request with
 * the current body array. Against it, the tests check the progress-reporting download extension
 * and the euro-based currency converter. Each test sets body before making its request, and
 * Dispose closes the listener, which also ends the loop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using HttpClientProgress;
using Tools.Network.CurrencyConverter;
using Xunit;

namespace Tools.Tests
{
    public class NetworkTests : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly string prefix;
        byte[] body;

        public NetworkTests()
        {
            // Port 0 gets a free port from the OS; the probe is released so HttpListener can
            // register the same number.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            prefix = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Task.Run(() =>
            {
                // GetContext throws once Dispose closes the listener, and the catch returns, so
                // the task ends with the test.
                while (listener.IsListening)
                {
                    try
                    {
                        HttpListenerContext context = listener.GetContext();
                        // Sends a Content-Length header, so the client knows the total size it is
                        // downloading.
                        context.Response.ContentLength64 = body.Length;
                        context.Response.OutputStream.Write(body, 0, body.Length);
                        context.Response.Close();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                }
            });
        }

        public void Dispose()
        {
            listener.Close();
        }

        class Recorder : IProgress<float>
        {
            public readonly List<float> Values = new List<float>();
            public void Report(float value) { Values.Add(value); }
        }

        [Fact]
        public async Task DownloadArrivesWholeAndProgressEndsAtExactly100()
        {
            // 500000 bytes, enough for the download to report progress several times.
            body = Enumerable.Range(0, 500000).Select(i => (byte)(i % 253)).ToArray();
            var progress = new Recorder();
            var file = new MemoryStream();

            // As frmNetworkConfig's speed test downloads.
            await new HttpClient().DownloadDataAsync(prefix + "file.bin", file, progress);

            Assert.Equal(body, file.ToArray());
            Assert.Equal(100f, progress.Values.Last());
            Assert.Equal(1, progress.Values.Count(v => v == 100f));
            Assert.True(progress.Values.Count > 2);
            Assert.Equal(progress.Values.OrderBy(v => v), progress.Values);
        }

        [Fact]
        public void ExchangeRateComesFromTwoEuroRates()
        {
            body = Encoding.UTF8.GetBytes(
                "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
                "<gesmes:Envelope xmlns:gesmes=\"http://www.gesmes.org/xml/2002-08-01\" xmlns=\"http://www.ecb.int/vocabulary/2002-08-01/eurofxref\">" +
                "<Cube><Cube time=\"2026-12-11\"><Cube currency=\"USD\" rate=\"1.0800\"/><Cube currency=\"ILS\" rate=\"4.0500\"/></Cube></Cube>" +
                "</gesmes:Envelope>");
            // RatesUrl is static, so it points at the local server only inside try and is restored
            // in finally for other code.
            string saved = CurrencyConverter.RatesUrl;
            CurrencyConverter.RatesUrl = prefix + "eurofxref-daily.xml";
            try
            {
                // As frmNetworkConfig's currency message asks for USD to ILS.
                Assert.Equal(4.05, CurrencyConverter.GetCurrencyRateInEuro("ILS"), 6);
                // Both rates are per euro, so USD to ILS is 4.05 / 1.08 = 3.75; the last argument
                // is the amount converted.
                Assert.Equal(3.75, CurrencyConverter.GetExchangeRate("USD", "ILS", 1), 6);
                // EUR is absent from the feed yet converts: 10 euros at 1.08 gives 10.8, so the
                // euro itself counts as rate 1.
                Assert.Equal(10.8, CurrencyConverter.GetExchangeRate("EUR", "USD", 10), 6);
                // A currency missing from the feed throws ArgumentException instead of returning a
                // default.
                Assert.Throws<ArgumentException>(() => CurrencyConverter.GetCurrencyRateInEuro("XXX"));
            }
            finally
            {
                CurrencyConverter.RatesUrl = saved;
            }

            string[] tags = CurrencyConverter.GetCurrencyTags();
            Assert.Contains("USD", tags);
            Assert.Contains("ILS", tags);
            Assert.Contains("EUR", tags);
        }
    }
}
