/*
 * Builds HttpWebRequest objects from a raw block of request-header text with one "Name: value"
 * line per header, sends them as plain or form-POST requests, and reads the responses as
 * tag-stripped text or as parsed JSON. UseCookieRequest and UseCookieResponse follow one path:
 * they pull the Cookie line out, pass the whole text through SetHttpHeaders, then add each cookie
 * to the container under the request's host. Both apply the static proxyObject to every request
 * they send, so it must be set before they are called. The other helpers produce Unix timestamps
 * and read cookies out of a CookieContainer through its non-public fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Net;
using System.Text.RegularExpressions;
using System.IO;
using System.Web.Script.Serialization;

namespace wx聊天机器人
{


    /// <summary>
    /// Declared static because it defines the extension methods deserilizeJson on HttpWebResponse
    /// and on string.
    /// </summary>
    static class HttpWeb
    {
        /// <summary>
        /// 代理服务器对象
        /// </summary>
        public static WebProxy proxyObject = null;
        /// <summary>
        /// 设置http头信息
        /// </summary>
        /// <param name="requestHeaders"></param>
        /// <param name="http"></param>
        public static void SetHttpHeaders(string requestHeaders, System.Net.HttpWebRequest http, System.Net.CookieContainer cookieContainer)
        {
            //数组是request headers，以\r\n分割单行，以：冒号分割属性名和属性值
            var headers = requestHeaders.Split('\n');
            // Only lines containing a colon are used. A line is skipped if its lowercase text
            // contains "content-length", "connection" or "cookie" anywhere, because the first two
            // are restricted headers and cookies go through the container instead.
            foreach (var item in headers)
            {
                if (item.Split(':').Length > 1)
                {
                    //content-length connection这两个标头为只读标头，不允许修改
                    if (item.ToLower().Contains("content-length") || item.ToLower().Contains("connection") || item.ToLower().Contains("cookie")) continue;

                    // Names are lowercased and then capitalized in each dash-separated part, so
                    // "user-agent" and "USER-AGENT" both become "User-Agent" and match the cases
                    // below. A line such as ":method: GET" yields an empty name and is dropped.
                    string ikey = toCamelCase(item.Split(':')[0].Trim(' ', '\r', '\n', '\t'), '-');
                    // The value is everything after the first colon, so values that contain colons
                    // themselves stay whole.
                    string ivalue = item.Substring(item.IndexOf(':') + 1).Trim(' ', '\r', '\n', '\t');
                    // Headers that have their own property on HttpWebRequest are routed to that
                    // property, because Headers.Add throws for these restricted names. Host,
                    // Expect and Connection are dropped and left to the framework.
                    switch (ikey)
                    {
                        case "Host":
                        case "":
                            break;
                        case "Connection":
                            break;
                        case "User-Agent":
                            http.UserAgent = ivalue;
                            break;
                        case "Referer":
                            http.Referer = ivalue;
                            break;
                        case "Accept":
                            http.Accept = ivalue;
                            break;
                        case "Content-Type":
                            http.ContentType = ivalue;
                            break;
                        // The supplied date is ignored, and the request always asks for content
                        // changed within seven days before the local clock's current time.
                        case "If-Modified-Since":
                            DateTime dateTime = DateTime.Now;
                            dateTime = dateTime.AddDays(-7);
                            http.IfModifiedSince = dateTime;
                            break;
                        case "Expect":
                            break;
                        // Any other name, including custom ones, is added as-is to the header
                        // collection.
                        default:
                            http.Headers.Add(ikey, ivalue);
                            break;
                    }
                }
            }
            // The container is attached here, so cookies that callers add to the same object
            // afterwards still go out with the request.
            http.CookieContainer = cookieContainer;
        }

        /// <summary>
        /// 服务器证书校验回调，只接受没有错误的证书
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="certificate"></param>
        /// <param name="chain"></param>
        /// <param name="errors"></param>
        /// <returns></returns>
        public static bool CheckValidationResult(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain,System.Net.Security.SslPolicyErrors errors)
        {
            // Accepts a server certificate only when the TLS handshake reported no policy errors
            // at all.
            return errors == System.Net.Security.SslPolicyErrors.None;
        }

        /// <summary>
        /// 从requestHeadersStr中通过cookie名称获取该cookie的值
        /// </summary>
        /// <param name="key"></param>
        /// <param name="requestHeadersStr"></param>
        /// <returns></returns>
        public static string GetValueByCookieName(string key, string requestHeadersStr)
        {
            // Returns the value of the cookie named key from the header text. If several lines
            // contain "cookie", the last one wins, and so does the last pair with that name. Names
            // compare case-sensitively and commas in values become "%2C", so "Cookie: a=1; b=x,y"
            // with key "b" gives "x%2Cy". Returns "" when the name is not found.
            string result = string.Empty;
            var headers = requestHeadersStr.Split('\n');
            string cookie = "";
            foreach (var item in headers)
            {
                if (item.ToLower().Contains("cookie")) cookie = item.Substring(item.IndexOf(':') + 1).Trim(' ', '\r', '\n', '\t');
            }
            var cookieItems = cookie.Split(';');
            foreach (var item in cookieItems)
            {
                string ikey = item.Split(new[] { '=' }, 2)[0].Trim();
                // For a pair with no '=', IndexOf returns -1, so both key and value become the
                // whole trimmed item.
                string ivalue = item.Substring(item.IndexOf('=') + 1).Trim().Replace(",", "%2C");
                if (ikey == key) result = ivalue;
            }
            return result;

        }

        /// <summary>
        /// http带上cookie请求
        /// 从WebBrowserExt.cs拷贝进来
        /// </summary>
        /// <param name="http">http对象</param>
        /// <param name="cookieContainer">cookie容器</param>
        /// <param name="requestHeadersStr">请求头字符串</param>
        /// <returns></returns>
        public static HttpWebRequest UseCookieRequest(HttpWebRequest http, CookieContainer cookieContainer, string requestHeadersStr)
        {
            // Registers the certificate check for the whole process through ServicePointManager,
            // not only for this request.
            ServicePointManager.ServerCertificateValidationCallback += CheckValidationResult;
            if (proxyObject != null)
            {
                http.Proxy = proxyObject;
            }
            // A null container is replaced by a new one, so the cookie loop below always has a
            // target.
            if (cookieContainer == null) cookieContainer = new System.Net.CookieContainer();
            //去除请求头中的cookie
            var requestHeaders = requestHeadersStr.Split('\n');
            string cookie = "";
            foreach (var item in requestHeaders)
            {
                // Keeps the text after the first colon of the last line that mentions "cookie",
                // which is the "name=value; name=value" list.
                if (item.ToLower().Contains("cookie")) cookie = item.Substring(item.IndexOf(':') + 1).Trim(' ', '\r', '\n', '\t');
            }
            //设置http请求头信息
            SetHttpHeaders(requestHeadersStr, http, cookieContainer);
            //设置http cookie信息
            var cookieItems = cookie.Split(';');
            foreach (var item in cookieItems)
            {
                // A trailing semicolon leaves an empty last item, which would otherwise become a
                // cookie with an empty name.
                if (string.IsNullOrEmpty(item)) continue;
                string ikey = item.Split(new[] { '=' }, 2)[0].Trim();
                string ivalue = item.Substring(item.IndexOf('=') + 1).Trim().Replace(",", "%2C");
                // Each cookie is scoped to the request's Host.
                cookieContainer.Add(new System.Net.Cookie() { Name = ikey, Value = ivalue, Domain = http.Host });
            }
            http.CookieContainer = cookieContainer;//设置cookieContainer到httpRequest对象中
            HttpWebResponse response;
            // An HTTP error status arrives as a WebException, and its Response is taken so that
            // such a status does not propagate; other exceptions still do.
            try
            {
                response = (HttpWebResponse)http.GetResponse();
            }
            catch (WebException ex)
            {
                response = (HttpWebResponse)ex.Response;
            }
            // The caller gets back the same request object, already sent.
            return http;
        }
        /// <summary>
        /// Lowercases s and capitalizes the first letter of each part between separators c, keeping
        /// empty parts, so "content-type" gives "Content-Type" and "a--b" gives "A--B".
        /// </summary>
        public static string toCamelCase(string s, char c)
        {
            s = s.ToLower();
            List<string> list_s = new List<string>();
            foreach (var x in s.Split(c))
            {
                if (x == "") { list_s.Add(x); continue; }
                list_s.Add(x[0].ToString().ToUpper() + x.Substring(1));
            }
            return string.Join(c.ToString(), list_s);
        }
        /// <summary>
        /// 将字符串如key-name转换成keyName键值对应的形式，因为http.Header.Add()中key的格式为keyName形式
        /// 但request-headers中的键却是key-name这样的形式
        /// 比较笨的办法，贪方便没有使用转成数组后每个字母大写后转换
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string toCamelCase(string s) {
            // Unlike the two-argument overload, this one removes the dashes: "key-name" gives
            // "keyName", the first letter stays lowercase, and a trailing dash vanishes. A null
            // argument returns null.
            char c = '-';
            if (s == null)
                return null;

            s = s.ToLower();
            StringBuilder sb = new StringBuilder(s.Length);
            bool upperCase = false;
            for (int i = 0; i < s.Length; i++)
            {
                char ch = s[i];

                if (ch == c)
                {
                    // The dash itself is not copied and only marks the next character for
                    // uppercase, so "a--b" gives "aB".
                    upperCase = true;
                    continue;
                }

                if (upperCase)
                {
                    //If the current char is a special one
                    //we want to remain it just like the first letter
                    sb.Append(ch.ToString().ToUpper());
                    upperCase = false;
                }
                else
                {
                    sb.Append(ch);
                }
            }
            return sb.ToString();
        }
        /// <summary>
        /// 获取HttpWebResponse响应包中的网页数据
        /// </summary>
        /// <param name="http"></param>
        /// <param name="enc">编码，一般使用Encoding.UTF8或Encoding.Default就行了</param>
        /// <returns>网页内容+响应</returns>
        public static Tuple<string, HttpWebResponse> getResponseText(HttpWebRequest http, Encoding enc)
        {
            // On a WebException the body is not read. The caller gets the fixed text
            // {code:"Error"} together with the error response, which is null when no response
            // arrived at all.
            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)http.GetResponse();
            }
            catch (WebException ex)
            {
                response = (HttpWebResponse)ex.Response;
                return Tuple.Create("{code:\"Error\"}", response);
            }
            //设置响应体的编码：Default，就上面的转换编码的
            using (var str_s = new StreamReader(response.GetResponseStream(), enc))
            {
                // Disposing the reader closes the response stream, but the response object itself
                // is still handed back to the caller.
                return Tuple.Create(str_s.ReadToEnd(), response);
            }
        }
        /// <summary>
        /// 获取HttpWebResponse响应包中的网页数据
        /// </summary>
        /// <param name="response"></param>
        /// <returns></returns>
        public static string getResponseText(HttpWebResponse response)
        {
            // Reads the body with StreamReader's default UTF-8 decoding and strips anything
            // tag-like, and an absent stream yields "".
            string re = "";
            using (Stream stream = response.GetResponseStream())
            {
                if (stream != null)
                    using (StreamReader sr = new StreamReader(stream))
                    {
                        re = StripHT(sr.ReadToEnd());
                    }
            }
            return re;
        }
        /// <summary>
        /// 带cookie发送Post请求,返回HttpWebResponse
        /// 从WebBrowserExt.cs拷贝进来，稍微添加一点代码
        /// </summary>
        /// <param name="http"></param>
        /// <param name="cookieContainer"></param>
        /// <param name="requestHeadersStr">请求头字符串</param>
        /// <param name="payload"></param>
        /// <returns></returns>
        public static HttpWebResponse UseCookieResponse(HttpWebRequest http, CookieContainer cookieContainer, string requestHeadersStr, string payload)
        {
            // Follows the same steps as UseCookieRequest, except that the container is used as
            // given and the request is sent as a form POST carrying payload.
            ServicePointManager.ServerCertificateValidationCallback += CheckValidationResult;
            if (proxyObject != null)
            {
                http.Proxy = proxyObject;
            }
            //去除请求头中的cookie
            var requestHeaders = requestHeadersStr.Split('\n');
            string cookie = "";
            foreach (var item in requestHeaders)
            {
                if (item.ToLower().Contains("cookie")) cookie = item.Substring(item.IndexOf(':') + 1).Trim(' ', '\r', '\n', '\t');
            }
            //设置http请求头信息
            SetHttpHeaders(requestHeadersStr, http, cookieContainer);
            var cookieItems = cookie.Split(';');
            //设置http cookie信息
            foreach (var item in cookieItems)
            {
                //http://stackoverflow.com/questions/31911066/how-to-skip-a-foreach-iteration-if-its-the-last-one
                if (string.IsNullOrEmpty(item)) continue;//防止最后一个元素是空引起的解析失败
                string ikey = item.Split(new[] { '=' }, 2)[0].Trim();
                string ivalue = item.Substring(item.IndexOf('=') + 1).Trim().Replace(",", "%2C");
                cookieContainer.Add(new System.Net.Cookie() { Name = ikey, Value = ivalue, Domain = http.Host });
            }
            return getPostResponse(http, payload);
        }

        /// <summary>
        /// 发送表单数据的post请求
        /// </summary>
        /// <param name="request"></param>
        /// <param name="payload">形如a=this+%3D+a+test%21&b=1%2B1%3D2</param>
        /// <returns></returns>
        public static HttpWebResponse getPostResponse(HttpWebRequest request, string payload)
        {
            // ContentLength must be set before GetRequestStream, and it counts UTF-8 bytes, not
            // characters, so "a=é" is 4 bytes for 3 characters. Content-Type is not set here, so
            // it comes only from the header text when SetHttpHeaders was run.
            request.Method = "POST";
            byte[] bs = Encoding.UTF8.GetBytes(payload);
            request.ContentLength = bs.Length;
            using (var reqStream = request.GetRequestStream())
            {
                reqStream.Write(bs, 0, bs.Length);
                reqStream.Close();
            }
            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException ex)
            {
                // With no response, as after a failed connection, there is nothing to return and
                // the exception is rethrown. An HTTP error status returns its response instead.
                if (ex.Response == null) throw;
                response = (HttpWebResponse)ex.Response;
            }
            return response;
        }
        /// <summary>
        /// 将响应数据json解析
        /// </summary>
        /// <param name="response"></param>
        /// <returns></returns>
        public static Dictionary<string, object> deserilizeJson(this HttpWebResponse response)
        {
            ////获取内容
            string str = "";
            // Extension method that reads the body, strips tags, and deserializes the JSON into a
            // dictionary keyed by property name.
            using (var responsereader = response.GetResponseStream())
            {
                if (responsereader != null)
                    using (var reader = new StreamReader(responsereader))
                    {
                        // Stripping happens before parsing, so tag-like text inside JSON strings
                        // is lost, and {"a":"<b>x</b>"} parses as {"a":"x"}.
                        str = StripHT(reader.ReadToEnd());
                    }
            }
            //json解析
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            Dictionary<string, object> dic = serializer.Deserialize<Dictionary<string, object>>(str);
            return dic;
        }

        /// <summary>
        /// 将响应数据给你JSON解析 返回一个JsonObject 用于一些特殊Json解析class
        /// </summary>
        /// <param name="response"></param>
        /// <returns></returns>
        public static Newtonsoft.Json.Linq.JObject deserilizeJObject(HttpWebResponse response)
        {
            ////获取内容
            string str = "";
            using (var responsereader = response.GetResponseStream())
            {
                if (responsereader != null)
                    using (var reader = new StreamReader(responsereader))
                    {
                        str = StripHT(reader.ReadToEnd());
                    }
            }
            // After stripping, the text must be a single JSON object for JObject.Parse to succeed.
            Newtonsoft.Json.Linq.JObject jobj = Newtonsoft.Json.Linq.JObject.Parse(str);
            return jobj;
        }
        /// <summary>
        /// 将text解析成JSON格式的字典
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static dynamic deserilizeJson(this string text)
        {
            //json解析
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            // This string overload does no tag stripping and returns the dictionary typed as
            // dynamic, so member access on the result is resolved at run time.
            Dictionary<string, object> dic = serializer.Deserialize<Dictionary<string, object>>(text);
            return dic;
        }
        /// <summary>
        /// 去掉HTML
        /// </summary>
        /// <param name="strHtml"></param>
        /// <returns></returns>
        public static string StripHT(string strHtml)
        {
            // The lazy pattern removes each span from a '<' to the nearest following '>', so "a<b
            // and c>d" becomes "ad". Because '.' does not match a newline, a span broken by a line
            // break is kept.
            Regex regex = new Regex("<.+?>", RegexOptions.IgnoreCase);
            string strOutput = regex.Replace(strHtml, "");
            return strOutput;
        }
        /// <summary>
        /// 获取时间戳
        /// </summary>
        /// <returns></returns>
        public static string get_timestamp()
        {
            // Gives seconds since the Unix epoch. Convert.ToInt32 rounds the double to the nearest
            // integer, with halves going to even, so 1.5 s elapsed gives 2, whereas get_timestamp2
            // truncates.
            return Convert.ToInt32(DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalSeconds).ToString();
        }

        /// <summary>
        /// 获取时间戳microsoft
        /// </summary>
        /// <returns></returns>
        public static string get_timestamp2() {
            DateTime dtNow = DateTime.Now;
            dtNow = dtNow.ToUniversalTime();//UTC时间

            // Ticks are 100-nanosecond units, so dividing by 10,000,000 truncates to whole seconds
            // since the Unix epoch.
            return Convert.ToString((dtNow.Ticks - new DateTime(1970, 1, 1).Ticks) / 10000000);
        }
        /// <summary>
        /// 获取指定长度的时间戳
        /// </summary>
        /// <param name="len">长度：获取时间戳10变成7                5-14</param>
        /// <returns></returns>
        public static string get_timestamp2(int len)
        {
            DateTime dtNow = DateTime.Now;
            dtNow = dtNow.ToUniversalTime();//UTC时间
            // The divisor is 10^(17 - len) ticks: len 10 gives 10^7 and whole seconds, len 13
            // gives 10^4 and milliseconds, and len 17 gives the raw tick count. A len of 18 or
            // more rounds the divisor to 0, and the division throws.
            return Convert.ToString((dtNow.Ticks - new DateTime(1970, 1, 1).Ticks) / Convert.ToInt64(Math.Pow(10, 18 - len - 1)));
        }
        public static string get_timestamp3()
        {
            DateTime dtNow = DateTime.Now;
            dtNow = dtNow.ToUniversalTime();//UTC时间
            // Returns the raw count of 100-nanosecond ticks since the Unix epoch, with no
            // division.
            return Convert.ToString(dtNow.Ticks - new DateTime(1970, 1, 1).Ticks);
        }
        /// <summary>
        /// 获取httpWebResponse响应对象定义的cookie中变量名key对应的值
        /// WebBrowser，我，还有自己的网站登录返回的cookie 是："NAME=VALUE"
        /// 淘宝返回的cookie格式是""\"NAME=VALUE\", etc""，还不知道为啥?  要解析这个cookie里面的信息啊
        /// 只要HttpWebRequest和WebBrowser内核都是使用urlClient.dll不就是一样的了冏
        /// </summary>
        /// <param name="key"></param>
        /// <param name="cc"></param>
        /// <returns></returns>
        public static string GetValueByCookieName(string key, CookieContainer cc)
        {
            //Type为CookieContainer
            Hashtable table = (Hashtable)cc.GetType().InvokeMember("m_domainTable", System.Reflection.BindingFlags.NonPublic |
                                                                                    System.Reflection.BindingFlags.GetField |
                                                                                    System.Reflection.BindingFlags.Instance,
                                                                                    null,
                                                                                    cc,
                                                                                    new object[] { });

            // The walk reads CookieContainer's non-public m_domainTable, a Hashtable of per-domain
            // entries, and from each entry its m_list SortedList, whose values are
            // CookieCollections. If either field is missing, InvokeMember throws.
            foreach (var tb in table.Values)
            {
                SortedList k = (SortedList)tb.GetType().InvokeMember("m_list", System.Reflection.BindingFlags.NonPublic |
                                                                                System.Reflection.BindingFlags.GetField |
                                                                                System.Reflection.BindingFlags.Instance,
                                                                                null,
                                                                                tb,
                                                                                new object[] { });
                //表格结构
                // m_domainTable 】 = {字段 [ m_list ] = {对象数组A}}
                // m_list   {对象数组A} = {集合B}
                //tb就是每个对象数组
                foreach (System.Net.CookieCollection cookieColl in k.Values)
                {
                    foreach (System.Net.Cookie c in cookieColl)
                    {
                        // Only the stored name is lowercased, so key must be given in lowercase: a
                        // cookie named "SessionId" matches "sessionid" but not "SessionId". The
                        // first match is returned, and Hashtable order is unspecified, so when the
                        // same name exists under several domains, any one of them may be returned.
                        if (c.Name.ToLower() == key)
                        {
                            return c.Value;
                        }
                    }
                }
            }
            // "" means no domain holds a cookie of that name.
            return "";
        }
        /// <summary>
        /// 获取响应包中设置的所有cookie
        /// </summary>
        /// <param name="cc"></param>
        /// <returns></returns>
        public static List<System.Net.Cookie> GetAllCookies(CookieContainer cc)
        {

            List<System.Net.Cookie> lstCookies = new List<System.Net.Cookie>();
            //Type为CookieContainer
            Hashtable table = (Hashtable)cc.GetType().InvokeMember("m_domainTable", System.Reflection.BindingFlags.NonPublic |
                                                                                    System.Reflection.BindingFlags.GetField |
                                                                                    System.Reflection.BindingFlags.Instance,
                                                                                    null,
                                                                                    cc,
                                                                                    new object[] { });

            // Uses the same traversal as GetValueByCookieName but collects every cookie from every
            // domain into one list, so an empty container gives an empty list.
            foreach (var tb in table.Values)
            {
                SortedList k = (SortedList)tb.GetType().InvokeMember("m_list", System.Reflection.BindingFlags.NonPublic |
                                                                                System.Reflection.BindingFlags.GetField |
                                                                                System.Reflection.BindingFlags.Instance,
                                                                                null,
                                                                                tb,
                                                                                new object[] { });
                //表格结构
                // m_domainTable 】 = {字段 [ m_list ] = {对象数组A}}
                // m_list   {对象数组A} = {集合B}
                //tb就是每个对象数组

                foreach (System.Net.CookieCollection cookieColl in k.Values)
                {
                    foreach (System.Net.Cookie c in cookieColl)
                        lstCookies.Add(c);
                }
            }
            return lstCookies;
        }
        /// <summary>
        /// 返回一个.qq.com的cookie，所有的域名都变成. qq .com了
        /// </summary>
        /// <param name="cc"></param>
        /// <returns></returns>
        public static CookieContainer InitCookie(CookieContainer cc)
        {
            CookieContainer cookieContainer = new CookieContainer();
            //Type为CookieContainer

            Hashtable table = (Hashtable)cc.GetType().InvokeMember("m_domainTable", System.Reflection.BindingFlags.NonPublic |
                                                                                    System.Reflection.BindingFlags.GetField |
                                                                                    System.Reflection.BindingFlags.Instance,
                                                                                    null,
                                                                                    cc,
                                                                                    new object[] { });

            foreach (var tb in table.Values)
            {
                SortedList k = (SortedList)tb.GetType().InvokeMember("m_list", System.Reflection.BindingFlags.NonPublic |
                                                                                System.Reflection.BindingFlags.GetField |
                                                                                System.Reflection.BindingFlags.Instance,
                                                                                null,
                                                                                tb,
                                                                                new object[] { });
                //表格结构
                // m_domainTable 】 = {字段 [ m_list ] = {对象数组A}}
                // m_list   {对象数组A} = {集合B}
                //tb就是每个对象数组
                foreach (System.Net.CookieCollection cookieColl in k.Values)
                {
                    foreach (System.Net.Cookie c in cookieColl)
                    {
                        // Every cookie is rewritten to one fixed leading-dot domain before it is
                        // added, so the new container sends all of them to that domain and its
                        // subdomains, wherever they came from.
                        c.Domain = ".qq.com";
                        cookieContainer.Add(c);
                    }
                }
            }
            return cookieContainer;
        }

    }
}
