// Part of the stand-in (see Program.cs): a plain stand-in for the outside conversion services.
// It looks each index up in BrivirenOnline.sycm_index2Value from data/ and answers in JSON.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Web.Script.Serialization;

namespace StandIn
{
    /// <summary>
    /// Serves HTTP on the prefix, with one thread-pool work item per request. The URL-encoded body
    /// is split into pairs, and each index is rounded to the nearest whole number (halves to even)
    /// and looked up in BrivirenOnline.sycm_index2Value. Replies are either arr[i] entries ordered
    /// by i, with text values and "" for a missing index, or a type with decimals and null. Unknown
    /// paths get 404, and malformed bodies get 400, both with an empty body.
    /// </summary>
    public static class WebServer
    {
        private static readonly Regex ArrPair = new Regex(@"^arr\[(\d+)\]\[(type|val)\](\[\])?$");

        public static void Start(string prefix)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    var context = listener.GetContext();
                    ThreadPool.QueueUserWorkItem(_ => Serve(context));
                }
            }) { IsBackground = true }.Start();
        }

        private static void Serve(HttpListenerContext context)
        {
            string body;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }
            object reply = null;
            try
            {
                string path = context.Request.Url.AbsolutePath;
                if (path == "/getdata.php" && context.Request.QueryString["info"] == null)
                    reply = TypeAndData(body);
                else if (path == "/getdata.php" || path == "/index/Transform/index" || path == "/ajaxApi.ashx/@/dontlogin/sycm/index2value")
                    reply = Entries(body);
                else
                    context.Response.StatusCode = 404;
            }
            catch (FormatException)
            {
                context.Response.StatusCode = 400;
            }
            var bytes = Encoding.UTF8.GetBytes(reply == null ? "" : new JavaScriptSerializer().Serialize(reply));
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        /// <summary>
        /// arr[i][type]=..&amp;arr[i][val][]=.. gives {"data":[{"type":..,"val":[..]}, ..]}, values
        /// as text and "" for an index the table lacks.
        /// </summary>
        private static object Entries(string body)
        {
            var entries = new SortedDictionary<int, Dictionary<string, object>>();
            foreach (var pair in Pairs(body))
            {
                var match = ArrPair.Match(pair.Key);
                if (!match.Success) continue;
                int i = int.Parse(match.Groups[1].Value);
                if (!entries.ContainsKey(i)) entries[i] = new Dictionary<string, object> { { "type", "jyzs" }, { "val", new List<string>() } };
                if (match.Groups[2].Value == "type")
                    entries[i]["type"] = pair.Value == "real_zfzhlzs" ? "zfzhlzs" : "jyzs";
                else
                    ((List<string>)entries[i]["val"]).Add(Lookup(pair.Value) ?? "");
            }
            if (entries.Count == 0) throw new FormatException("No arr[i] entries.");
            return new Dictionary<string, object> { { "data", new List<Dictionary<string, object>>(entries.Values) } };
        }

        /// <summary>type=..&amp;val[]=.. gives {"type":..,"data":[..]}, values as numbers.</summary>
        private static object TypeAndData(string body)
        {
            string type = null;
            var data = new List<decimal?>();
            foreach (var pair in Pairs(body))
            {
                if (pair.Key == "type") type = pair.Value;
                else if (pair.Key == "val[]")
                {
                    string value = Lookup(pair.Value);
                    data.Add(value == null ? (decimal?)null : decimal.Parse(value, CultureInfo.InvariantCulture));
                }
            }
            if (type == null) throw new FormatException("No type.");
            return new Dictionary<string, object> { { "type", type }, { "data", data } };
        }

        private static IEnumerable<KeyValuePair<string, string>> Pairs(string body)
        {
            foreach (var pair in body.Split('&'))
            {
                int eq = pair.IndexOf('=');
                if (eq > 0) yield return new KeyValuePair<string, string>(HttpUtility.UrlDecode(pair.Substring(0, eq)), HttpUtility.UrlDecode(pair.Substring(eq + 1)));
            }
        }

        /// <summary>The table's value for an index (a number, rounded as the library does), or null.</summary>
        private static string Lookup(string index)
        {
            string key = Convert.ToInt32(Convert.ToDouble(index, CultureInfo.InvariantCulture)).ToString();
            return Tables.Lookup(Tables.Find("BrivirenOnline", "sycm_index2Value"), key);
        }
    }
}
