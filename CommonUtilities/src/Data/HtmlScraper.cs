#region Using Directives

using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Net;

#endregion

namespace CommonUtilities.Data
{
    /// <summary>
    /// Methods for performing operations against HTML output.
    /// </summary>
    public class HtmlScraper
    {
        #region Properties
        
        private readonly CredentialCache _credentialCache = null;

        /// <summary>
        /// URL to get the HTML from.
        /// </summary>
        public string Url
        {
            get { return _url; }
        } private readonly string _url = string.Empty;

        /// <summary>
        /// Scraped HTML.
        /// </summary>
        public string Html
        {
            get { return _html; }
            private set { _html = value; }
        } private string _html = string.Empty;

        /// <summary>
        /// Scraper error message.
        /// </summary>
        public string ErrorMessage
        {
            get { return _errorMessage; }
            private set { _errorMessage = value; }
        } private string _errorMessage = string.Empty;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="url">URL to get the HTML from.</param>
        public HtmlScraper(string url)
        {
            Utilities.ThrowIfNullOrEmpty("url", url);
            _url = url;
            _credentialCache = null;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="url">URL to get the HTML from.</param>
        /// <param name="credentialCache">Cached network credentials used in the request.</param>
        public HtmlScraper(string url, CredentialCache credentialCache)
        {
            Utilities.ThrowIfNullOrEmpty("url", url);
            Utilities.ThrowIfNull("credentialCache", credentialCache);
            _url = url;
            _credentialCache = credentialCache;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Downloads the HTML from the URL, via WebClient.
        /// </summary>
        public void GetHtml()
        {
            // Failures are not thrown; the exception text goes to ErrorMessage and Html keeps its
            // previous value, which is empty before any successful download. A success clears an
            // earlier ErrorMessage.
            try
            {
                using (WebClient wc = new WebClient())
                {
                    // A supplied cache takes precedence; without one the request falls back to the
                    // current process identity.
                    if (_credentialCache != null)
                    {
                        wc.Credentials = _credentialCache;
                    }
                    else
                    {
                        wc.UseDefaultCredentials = true;
                    }

                    // DownloadString blocks until the whole response is read, so this runs
                    // synchronously on the caller's thread.
                    this.Html = wc.DownloadString(this.Url);
                    this.ErrorMessage = string.Empty;
                }
            }
            catch (Exception ex)
            {
                this.ErrorMessage = Utilities.AllMessagesTextFormat(ex);
            }
        }

        /// <summary>
        /// Search HTML content for a given search key.
        /// </summary>
        /// <param name="searchKey">Search key</param>
        /// <param name="lineNumber">Line number of result found</param>
        /// <returns>Text Line of interest from the HTML, or "(not found)" if not found.</returns>
        public string FindHTMLContent(string searchKey, out int lineNumber)
        {
            // Throws if GetHtml has not succeeded yet, because Html is then still empty.
            Utilities.ThrowIfNullOrEmpty("Html", this.Html);
            Utilities.ThrowIfNullOrEmpty("searchKey", searchKey);

            string result = "(not found)";
            // Stays zero when nothing matches.
            lineNumber = 0;

            List<string> lines = Utilities.TextDataToList(this.Html, false);

            // Line numbers start at one, as in the static overload.
            int lineCount = 1;
            foreach (string line in lines)
            {
                if (!string.IsNullOrWhiteSpace(line))
                {
                    // Matching ignores case and surrounding whitespace on both sides, so a key of
                    // " Title " matches a line "<TITLE>".
                    if (line.Trim().ToLower().Contains(searchKey.Trim().ToLower()))
                    {
                        result = line.Trim();
                        lineNumber = lineCount;
                        // Only the first matching line is returned.
                        break;
                    }
                }
                // The counter advances for blank lines too, so numbers stay aligned with positions
                // in the split text.
                lineCount++;
            }

            return result;
        }

        /// <summary>
        /// Search HTML content for a given search key.
        /// </summary>
        /// <param name="html">Html text</param>
        /// <param name="searchKey">Search key</param>
        /// <returns>All matching text lines from the HTML, empty if none found.</returns>
        public static List<HtmlSearchResult> FindHTMLContent(string html, string searchKey)
        {
            Utilities.ThrowIfNullOrEmpty("html", html);
            Utilities.ThrowIfNullOrEmpty("searchKey", searchKey);

            List<HtmlSearchResult> results = new List<HtmlSearchResult>();

            List<string> lines = Utilities.TextDataToList(html, false);

            // Line numbers here start at one.
            int lineCount = 1;
            foreach (string line in lines)
            {
                if (!string.IsNullOrWhiteSpace(line))
                {
                    if (line.Trim().ToLower().Contains(searchKey.Trim().ToLower()))
                    {
                        HtmlSearchResult result = new HtmlSearchResult();
                        result.SearchField = searchKey;
                        // The stored line is trimmed, while SearchField keeps the key exactly as
                        // passed, untrimmed.
                        result.SourceLine = line.Trim();
                        result.LineNumber = lineCount;
                        results.Add(result);
                    }
                }
                lineCount++;
            }

            return results;
        }

        #endregion
    }

    /// <summary>
    /// HTML Search Result class.
    /// </summary>
    public class HtmlSearchResult
    {
        /// <summary>
        /// Search phrase used.
        /// </summary>
        public string SearchField { get; set; }

        /// <summary>
        /// Source line from the page.
        /// </summary>
        public string SourceLine { get; set; }

        /// <summary>
        /// Source line line number on the page.
        /// </summary>
        public int LineNumber { get; set; }
    }
}
