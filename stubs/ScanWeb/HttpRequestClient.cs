// Stand-in for the outside ScanWeb library, which no package registry serves. It holds only the
// members that SycmIndexTransfor calls, and really posts the request it is given.
using System.IO;
using System.Net;
using System.Text;

namespace ScanWeb
{
    public class HttpRequestClient
    {
        private readonly bool allowAutoRedirect;

        public HttpRequestClient(bool allowAutoRedirect)
        {
            this.allowAutoRedirect = allowAutoRedirect;
        }

        /// <summary>
        /// Posts data, encoded with encoding, to url with the "Name: value" lines of header, and
        /// returns the response body read with encoding. The request line and the headers that
        /// HttpWebRequest sets itself (Host, Content-Length, Connection, Proxy-Connection) are
        /// left out.
        /// </summary>
        public string httpPost(string url, string header, string data, Encoding encoding, WebProxy proxy)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.AllowAutoRedirect = allowAutoRedirect;
            request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
            if (proxy != null) request.Proxy = proxy;
            foreach (var line in (header ?? "").Split('\n'))
            {
                int colon = line.IndexOf(':');
                if (colon <= 0) continue;
                string name = line.Substring(0, colon).Trim();
                string value = line.Substring(colon + 1).Trim();
                if (name.Contains(" ")) continue;
                switch (name.ToLower())
                {
                    case "host":
                    case "content-length":
                    case "connection":
                    case "proxy-connection":
                        break;
                    case "accept":
                        request.Accept = value;
                        break;
                    case "content-type":
                        request.ContentType = value;
                        break;
                    case "referer":
                        request.Referer = value;
                        break;
                    case "user-agent":
                        request.UserAgent = value;
                        break;
                    default:
                        request.Headers[name] = value;
                        break;
                }
            }
            byte[] bytes = encoding.GetBytes(data);
            request.ContentLength = bytes.Length;
            using (Stream reqStream = request.GetRequestStream())
            {
                reqStream.Write(bytes, 0, bytes.Length);
            }
            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException ex) when (ex.Response != null)
            {
                response = (HttpWebResponse)ex.Response;
            }
            using (response)
            using (var reader = new StreamReader(response.GetResponseStream(), encoding))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
