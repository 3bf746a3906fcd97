/*
 * Runs the web helpers and HtmlScraper against a small local HTTP server, so no outside network is
 * needed. The constructor picks a free loopback port, starts an HttpListener on it and hands
 * requests to a background thread; Dispose closes the listener, which ends that thread. The page
 * has five lines with the third one blank, and the line-number tests rely on that layout.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using CommonUtilities.Data;
using Xunit;

namespace CommonUtilities.Tests {
    /// <summary>
    /// Serves /page.html and /image.png from an HttpListener on 127.0.0.1; other paths give 404.
    /// </summary>
    public class WebTests : IDisposable {
        const string Page = "<html>\n<title>Skyrim</title>\n\n<body>Skyrim settings</body>\n</html>";
        readonly byte[] _image = { 1, 2, 3 };
        readonly HttpListener _listener = new HttpListener();
        readonly string _url;

        public WebTests() {
            // Binding to port 0 lets the OS pick a free port, which is released right away and
            // reused for the listener.
            TcpListener portFinder = new TcpListener(IPAddress.Loopback, 0);
            portFinder.Start();
            _url = string.Format("http://127.0.0.1:{0}/", ((IPEndPoint)portFinder.LocalEndpoint).Port);
            portFinder.Stop();
            _listener.Prefixes.Add(_url);
            _listener.Start();
            // A background thread does not keep the process alive after the tests end.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        void Serve() {
            try {
                while (true) {
                    // Blocks until a request arrives; once the listener is closed this call
                    // throws, which ends the loop.
                    HttpListenerContext context = _listener.GetContext();
                    string path = context.Request.Url.AbsolutePath;
                    byte[] body = path == "/page.html" ? Encoding.UTF8.GetBytes(Page) : path == "/image.png" ? _image : null;
                    context.Response.StatusCode = body == null ? 404 : 200;
                    // A body is written only for GET, so a HEAD request gets the status code
                    // alone.
                    if (body != null && context.Request.HttpMethod == "GET") {
                        context.Response.OutputStream.Write(body, 0, body.Length);
                    }
                    context.Response.Close();
                }
            } catch (Exception) {
                // The listener was stopped.
            }
        }

        public void Dispose() {
            _listener.Close();
        }

        [Fact]
        public void Urls_are_checked_and_images_downloaded() {
            Assert.True(Utilities.IsValidURL(_url + "page.html"));
            // A 404 response makes the URL count as invalid.
            Assert.False(Utilities.IsValidURL(_url + "missing.html"));
            Assert.False(Utilities.IsValidURL("not a url"));

            string filePath = Path.GetTempFileName();
            Utilities.DownloadImageFromURL(_url + "image.png", filePath);
            Assert.Equal(_image, File.ReadAllBytes(filePath));
            File.Delete(filePath);
        }

        [Fact]
        public void Html_is_scraped_and_searched_with_line_numbers_from_one() {
            HtmlScraper scraper = new HtmlScraper(_url + "page.html");
            // Before GetHtml runs, Html is empty, so searching throws.
            Assert.Throws<ArgumentNullException>(() => scraper.FindHTMLContent("title", out int unused));
            scraper.GetHtml();
            Assert.Equal(Page, scraper.Html);

            int lineNumber;
            Assert.Equal("<html>", scraper.FindHTMLContent(" HTML ", out lineNumber));
            Assert.Equal(1, lineNumber);
            Assert.Equal("<body>Skyrim settings</body>", scraper.FindHTMLContent("settings", out lineNumber));
            // The blank third line still counts, so the body line is number 4.
            Assert.Equal(4, lineNumber);
            Assert.Equal("(not found)", scraper.FindHTMLContent("Oblivion", out lineNumber));
            Assert.Equal(0, lineNumber);

            var results = HtmlScraper.FindHTMLContent(scraper.Html, "skyrim");
            // Both the title line and the body line contain skyrim.
            Assert.Equal(new[] { 2, 4 }, new[] { results[0].LineNumber, results[1].LineNumber });
            Assert.Equal("<title>Skyrim</title>", results[0].SourceLine);
        }

        [Fact]
        public void A_failed_download_keeps_the_error_message() {
            // The empty cache replaces the default credentials. The missing page returns 404,
            // which leaves Html empty and puts the status in the error text.
            HtmlScraper scraper = new HtmlScraper(_url + "missing.html", new CredentialCache());
            scraper.GetHtml();
            Assert.Equal(string.Empty, scraper.Html);
            Assert.Contains("404", scraper.ErrorMessage);
        }
    }
}
