using System;
using EmbeddedBrowser;
using Reader.Helpers;

namespace Reader.Browser
{
    /// <summary>
    /// Sends external http(s) addresses to the system's handler instead of the reader's browser.
    /// </summary>
    public class UrlInterceptor : IRequestHandler
    {
        public bool OnBeforeBrowse(string url)
        {
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
                return false;
            FileSystem.LaunchUrl(url);
            return true;
        }
    }
}
