using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Net;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Script.Serialization;
using wx聊天机器人;

namespace SycmIndexTransform
{
    /// <summary>
    /// Holds only static methods and keeps no state between calls.
    /// </summary>
    public class SycmIndexTransfor
    {
        /// <summary>
        /// Passes its arguments unchanged to zhishuchachaGetdata2020, so callers keep one entry
        /// point. indexCode "rate" or "field" picks another lookup table; any other value uses the
        /// trading-index table.
        /// </summary>
        public static Dictionary<string, object> zhishuchachaGetdata(string querys, string indexCode = "index")
        {
            return zhishuchachaGetdata2020(querys,indexCode);
        }

        /// <summary>
        /// Posts body as UTF-8 and parses the JSON reply with JavaScriptSerializer; any exception
        /// while sending, reading or parsing gives null instead of a throw.
        /// </summary>
        public static Object Index2Value(string body)
        {
            string dataval = string.Empty;
            try
            {
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(ServiceUrl("index2valueUrl", "http://index-service.example:8181/ajaxApi.ashx/@/dontlogin/sycm/index2value"));
                request.Method = "post";
                request.ContentLength = bytes.Length;
                request.Proxy = null;
                using (Stream reqStream = request.GetRequestStream())
                {
                    reqStream.Write(bytes, 0, bytes.Length);
                }

                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    Stream stream = response.GetResponseStream();
                    // The buffer is sized from the Content-Length header, and the loop keeps reading
                    // because Read may return fewer bytes than asked; it stops once the count is
                    // filled or the stream ends. A reply without Content-Length is read to its end.
                    int count = (int)response.ContentLength;
                    int offset = 0;
                    byte[] buf;
                    if (count < 0) { var all = new MemoryStream(); stream.CopyTo(all); buf = all.ToArray(); }
                    else buf = new byte[count];
                    while (count > 0) //Read要读内容的大小
                    {
                        int n = stream.Read(buf, offset, count);
                        if (n == 0) break;
                        count -= n;
                        offset += n;
                    }
                    dataval = Encoding.UTF8.GetString(buf);
                }
                return new JavaScriptSerializer().DeserializeObject(dataval);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Entries are handled one at a time, one query each, and each result keeps the order of
        /// its entry in the query.
        /// </summary>
        public static Dictionary<string, object> zhishuchachaGetdata2020(string querys, string indexCode = "index")
        {
            var result = new Dictionary<string, object>();
            var lstData = new List<Dictionary<string, object>>();
            //解码
            querys = HttpUtility.UrlDecode(querys);

            // Splitting on the markers removes them, and the Where drops the empty text
            // before "arr[0]". Each piece then starts with its type, e.g.
            // "real_zfzhlzs&arr[0][val][]=5&arr[0][val][]=6". Markers of any index are split on.
            var arrData = Regex.Split(querys, @"arr\[\d+\]\[type\]=").Where(piece => piece != "").ToArray();

            for (int i = 0; i < arrData.Length; i++)
            {
                string querystr = "";
                // Piece i is assumed to belong to arr[i], which holds when the query starts with
                // "arr[0][type]=".
                var temp = arrData[i].Replace($"arr[{i}]", "");
                // Type "real_zfzhlzs" becomes payment-conversion "zfzhlzs" and every other type
                // becomes trading "jyzs". Trace: "real_zfzhlzs&[val][]=5&[val][]=6" turns into
                // "real_zfzhlzs&val[]=5&val[]=6", then "&val[]=5&val[]=6" once the type is
                // removed. After trimming and the prefix it reads "type=zfzhlzs&val[]=5&val[]=6".
                if (temp.Split('&')[0] != "real_zfzhlzs")
                    querystr = "type=jyzs&" + temp.Replace("[val]", "val").Replace(temp.Split('&')[0], "").Trim('&');
                else
                    querystr = "type=zfzhlzs&" + temp.Replace("[val]", "val").Replace(temp.Split('&')[0], "").Trim('&');


                // Piece 0 is the "type=..." prefix, so the loop starts at 1:
                // "type=zfzhlzs&val[]=5&val[]=6" gives ["type=zfzhlzs","5","6"].
                string[] queryParts = querystr.Split(new string[] { "&val[]=" }, StringSplitOptions.None);
                var valArr = new List<object>();
                for (int ii = 1; ii < queryParts.Length; ii++)
                {
                    // "field" values stay text keys. Other values go through double and then
                    // Convert.ToInt32, which rounds, so "12.6" becomes 13. Text that is not a
                    // number throws FormatException, and this method does not catch it.
                    if(indexCode=="field")
                        valArr.Add(queryParts[ii]);
                    else
                        valArr.Add(Convert.ToInt32(Convert.ToDouble(queryParts[ii])));
                }

                // All values of the entry travel as one comma-joined parameter, so each entry
                // costs a single query.
                var colStr = string.Join(",", valArr);
                //索引
                string sqlStr = " SELECT a.[col],b.[value] FROM f_SplitToNvarchar(@cols,',')  a left join [BrivirenOnline].[dbo].[sycm_index2Value]  b WITH(NOLOCK)   on a.col = b.[index] order by a.id";
                if (indexCode == "rate")
                    //支付比例
                    sqlStr = " SELECT a.[col],b.[value] FROM f_SplitToNvarchar(@cols,',')  a left join [BrivirenOnline].[dbo].[sycm_indexPayRate2Value]  b WITH(NOLOCK)   on a.col = b.[index] order by a.id";
                else if (indexCode == "field")
                {
                    sqlStr = " SELECT a.[col],b.[value] FROM f_SplitToNvarchar(@cols,',')  a left join [EB].[dbo].[sycm_Dictionary]  b WITH(NOLOCK)   on a.col = b.[key] order by a.id";
                }
                string connStr = ConfigurationManager.ConnectionStrings["BrivirenOnline"]?.ConnectionString ?? "data source =192.168.1.202;uid =sa2;pwd=<password>;database=BrivirenOnline;Pooling=true;Max Pool Size=1024;Min Pool Size=50;Connection Lifetime=3000";

                // Each entry builds a new SqlParameter, because DataAdapter attaches the given
                // parameters to its own command.
                DataSet ds = DataAdapter(connStr, sqlStr, null, new SqlParameter("@cols", colStr));
                var dataTable = ds.Tables[0];
                var value = new List<string>();

                foreach (DataRow row in dataTable.Rows)
                {
                    // For "rate" only, a value missing from the table is computed from its index.
                    // For example, col 3700 gives (3700-3693)*0.04+99.99 = 100.27. int.Parse
                    // throws if col is not an integer string.
                    if(indexCode=="rate"&&string.IsNullOrEmpty(row["value"].ToString()))
                        value.Add((((int.Parse(row["col"].ToString())-3693)*0.04)+99.99).ToString());
                    else
                    {
                        // An unmatched row's DBNull value turns into an empty string here, so the
                        // list has one entry per requested value.
                        value.Add(row["value"].ToString()??"");
                    }
                }

                var dicTemp = new Dictionary<string, object>();

                // val is a list of strings, one per requested value and in the same order, and
                // type comes from the same rule used when building querystr.
                dicTemp["val"] = value;
                if (temp.Split('&')[0] != "real_zfzhlzs")
                    dicTemp["type"] = "jyzs";
                else
                    dicTemp["type"] = "zfzhlzs";

                lstData.Add(dicTemp);
            }

            // The whole result sits under the single key "data", one element per entry.
            result.Add("data", lstData);
            return result;

        }

        /// <summary>
        /// Sends each entry to an outside service instead of the database. It returns the same
        /// {type, val} structure, taking type and data from the service's reply.
        /// </summary>
        public static Dictionary<string, object> zhishuchachaGetdata2020Old(string querys)
        {
            var result = new Dictionary<string, object>();
            var lstData = new List<Dictionary<string, object>>();
            //解码
            querys = HttpUtility.UrlDecode(querys);

            var arrData = Regex.Split(querys, @"arr\[\d+\]\[type\]=").Where(piece => piece != "").ToArray();

            for (int i = 0; i < arrData.Length; i++)
            {
                string querystr = "";
                var temp = arrData[i].Replace($"arr[{i}]", "");
                if (temp.Split('&')[0]!= "real_zfzhlzs") 
                    querystr = "type=jyzs&"+temp.Replace("[val]", "val").Replace(temp.Split('&')[0], "").Trim('&');
                else
                    querystr = "type=zfzhlzs&" + temp.Replace("[val]", "val").Replace(temp.Split('&')[0], "").Trim('&');

                // type holds the "type=jyzs" or "type=zfzhlzs" prefix, and tempInfo holds the
                // remaining "val[]=..." pairs.
                string type = querystr.Split('&')[0];
                var tempInfo = querystr.Substring(querystr.IndexOf("&")+1).Trim();
                // Entries with at most 100 pairs go out in one request and their reply data is
                // used as it stands.
                if (tempInfo.Split('&').Length <= 100)
                {
                    ScanWeb.HttpRequestClient instance = new ScanWeb.HttpRequestClient(true);
                    string _header = amingtoolHeaders2020();
                    string replyText = instance.httpPost(ServiceUrl("amingtoolUrl", "http://amingtool.com/getdata.php"), _header, querystr, Encoding.UTF8, null);
                    var reply = replyText.deserilizeJson();

                    var dicTemp = new Dictionary<string, object>();

                    dicTemp["val"] = reply["data"];
                    dicTemp["type"] = reply["type"];
                    lstData.Add(dicTemp);

                    continue;
                }
                
                var dicChunk = new Dictionary<string, object>();
                var valData = new List<decimal>();

                // Larger entries are sent in chunks of 100 pairs, each carrying the type prefix
                // again. For example, 250 pairs give Ceiling(2.5) = 3 requests of 100, 100 and 50.
                for (int ii = 0; ii < Math.Ceiling(tempInfo.Split('&').Length / (double)100); ii++)
                {
                    var tempVal = new List<string>();

                    for (int j = ii * 100; j < ii*100+100 && j < tempInfo.Split('&').Length; j++)
                    {
                        tempVal.Add(tempInfo.Split('&')[j]);
                    }

                    string chunkQuery = $"{type}&" + string.Join("&", tempVal);

                    ScanWeb.HttpRequestClient instance = new ScanWeb.HttpRequestClient(true);
                    string _header = amingtoolHeaders2020();
                    string replyText = instance.httpPost(ServiceUrl("amingtoolUrl", "http://amingtool.com/getdata.php"), _header, chunkQuery, Encoding.UTF8, null);
                    var reply = replyText.deserilizeJson();
                    // Chunk values are added to valData as decimal in request order, so the joined
                    // list lines up with the input pairs.
                    foreach (var item in reply["data"])
                    {
                        valData.Add(item);
                    };
                    // Each chunk overwrites "type", so the reply to the last chunk decides it.
                    dicChunk["type"] = reply["type"];
                }

                dicChunk["val"] = valData;
                lstData.Add(dicChunk);
            }

            result.Add("data", lstData);
            return result;
            
        }


        /// <summary>
        /// The service address under key in the calling program's appSettings, or fallback when
        /// the setting is absent.
        /// </summary>
        private static string ServiceUrl(string key, string fallback)
        {
            return ConfigurationManager.AppSettings[key] ?? fallback;
        }

        /// <summary>
        /// Returns the header block that httpPost sends with the request. The Cookie line carries
        /// the appSettings entry amingtoolCookie, and is empty without it.
        /// </summary>
        private static  string amingtoolHeaders2020()
        {

            return @"
POST http://amingtool.com/getdata.php HTTP/1.1
Host: amingtool.com
Proxy-Connection: keep-alive
Content-Length: 42
Accept: */*
Origin: http://amingtool.com
X-Requested-With: XMLHttpRequest
User-Agent: Mozilla/5.0 (Windows NT 6.1; Win64; x64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/77.0.3865.90 Safari/537.36
Content-Type: application/x-www-form-urlencoded; charset=UTF-8
Referer: http://amingtool.com/trans
Accept-Encoding: gzip, deflate
Accept-Language: zh-CN,zh;q=0.9
Cookie: " + ConfigurationManager.AppSettings["amingtoolCookie"] + @"

";
        }

        /// <summary>
        /// Adds a fixed shopName field to the query, posts it to the service and returns the parsed
        /// JSON as it stands.
        /// </summary>
        public static Dictionary<string, object> zhishuchachaGetdataOld2(string querys)
        {
            querys = querys+"&shopName=<info-token>";

            ScanWeb.HttpRequestClient instance = new ScanWeb.HttpRequestClient(true);
            string _header = amingtoolHeaders();
            string replyText = instance.httpPost(ServiceUrl("amingtoolTransformUrl", "https://amingtool.zhishuchacha.com/index/Transform/index"), _header, querys, Encoding.UTF8, null);
            var reply = replyText.deserilizeJson();

            return reply;
        }

        private static string amingtoolHeaders()
        {

            return @"
POST /index/Transform/index HTTP/1.1
Host: amingtool.zhishuchacha.com
Connection: keep-alive
Content-Length: 26636
Accept: application/json, text/javascript, */*; q=0.01
User-Agent: Mozilla/5.0 (Windows NT 6.1; Win64; x64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/75.0.3770.100 Safari/537.36
Content-Type: application/x-www-form-urlencoded; charset=UTF-8
Accept-Encoding: gzip, deflate, br
Accept-Language: zh-CN,zh;q=0.9

";
        }

        /// <summary>
        /// Posts the query with a fresh cookie container through HttpWeb.UseCookieResponse and
        /// returns the parsed reply.
        /// </summary>
        public static Dictionary<string, object> zhishuchachaGetdataOld(string querys)
        {
            CookieContainer m_Cookie = new CookieContainer();
            HttpWebRequest request = ((HttpWebRequest)HttpWebRequest.Create(ServiceUrl("zhishuchachaUrl", "https://plugin.zhishuchacha.com/getdata.php?info=<info-token>")));
            HttpWebResponse response = wx聊天机器人.HttpWeb.UseCookieResponse(request, m_Cookie, zhishuchachaHeaders(), querys);
            Dictionary<string, object> resultOut = response.deserilizeJson();
            
            return resultOut;
        }

        /// <summary>
        /// Returns the fixed header block used by zhishuchachaGetdataOld.
        /// </summary>
        private static string zhishuchachaHeaders()
        {

            return @"
POST /getdata.php?info=<info-token> HTTP/1.1
Host: plugin.zhishuchacha.com
Connection: keep-alive
Content-Length: 5442
Accept: */*
Origin: https://sycm.taobao.com
User-Agent: Mozilla/5.0 (Windows NT 6.1; Win64; x64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/67.0.3396.62 Safari/537.36
Content-Type: application/x-www-form-urlencoded; charset=UTF-8
Referer: https://sycm.taobao.com/mc/mq/market_rank?activeKey=brand&cateFlag=1&cateId=1625&dateRange=2018-11-01%7C2018-11-30&dateType=month&device=0&parentCateId=0&sellerType=-1&spm=a21ag.11815242.LeftMenu.d1476.69f650a5J1akKF
Accept-Encoding: gzip, deflate, br
Accept-Language: zh-CN,zh;q=0.9
Cookie: aming_tj=<tracking-token>; Hm_lvt_9e811481d4b93d78ef0e62012807f1f7=1545969651,1546391792,1546832773,1546918178; Hm_lpvt_9e811481d4b93d78ef0e62012807f1f7=1546918178
";
        }

        /// <summary>
        /// Runs sqlCmd with the given parameters and returns every result set it produces as tables
        /// of a new DataSet. Fill opens and closes the connection itself, and the using block
        /// disposes it even when Fill throws.
        /// </summary>
        public static DataSet DataAdapter(string connectionString, string sqlCmd, string tabName, params SqlParameter[] paraList)
        {
            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                SqlCommand sqlCommand = new SqlCommand();
                sqlCommand.CommandTimeout = 180000000;
                sqlCommand.Connection = conn;
                sqlCommand.CommandText = sqlCmd;
                // Parameters are attached only when paraList is not null. A SqlParameter belongs
                // to one collection at a time, so callers pass new instances on each call.
                if (paraList != null)
                {
                    sqlCommand.CommandType = CommandType.Text;
                    foreach (SqlParameter para in paraList)
                    {
                        sqlCommand.Parameters.Add(para);
                    }
                }

                SqlDataAdapter sqlda = new SqlDataAdapter();
                sqlda.SelectCommand = sqlCommand;

                DataSet ds = new DataSet();
                sqlda.Fill(ds);
                return ds;
            }
        }
    }
}
