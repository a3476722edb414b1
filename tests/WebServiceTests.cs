/*
 * Drives, against the in-process HTTP stub, the conversions that go through the web services:
 * Index2Value, the 2020Old variant with long entries, the two older variants, and the HttpWeb
 * helper that copies header lines onto a request. AssertEntries checks the reply to Query that
 * these share, in which index 9 is absent from the table and comes back as "".
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using SycmIndexTransform;
using Xunit;

namespace SycmTests
{
    /// <summary>The conversions through the outside services, against the web stand-in.</summary>
    public class WebServiceTests
    {
        private const string Query = "arr[0][type]=real_zfzhlzs&arr[0][val][]=5&arr[1][type]=uv&arr[1][val][]=6&arr[1][val][]=9";

        public WebServiceTests()
        {
            StandIn.StandInServer.Start();
        }

        private static void AssertEntries(object reply)
        {
            // The reply is read through IDictionary and IEnumerable casts, so the check holds
            // whatever concrete collection types the method returns.
            var data = ((IEnumerable)((IDictionary<string, object>)reply)["data"]).Cast<IDictionary<string, object>>().ToList();
            Assert.Equal(2, data.Count);
            Assert.Equal("zfzhlzs", data[0]["type"]);
            Assert.Equal(new object[] { "1258.36" }, ((IEnumerable)data[0]["val"]).Cast<object>());
            Assert.Equal("jyzs", data[1]["type"]);
            Assert.Equal(new object[] { "1420.07", "" }, ((IEnumerable)data[1]["val"]).Cast<object>());
        }

        [Fact]
        public void Index2Value_ParsesTheReply_NullWhenRejected()
        {
            // More calls than the default two connections per host: each must release its own.
            for (int i = 0; i < 3; i++)
                AssertEntries(SycmIndexTransfor.Index2Value(Query));
            // A body without arr[i] keys leaves no entries, so the HTTP stub throws
            // FormatException and answers 400 with an empty body; Index2Value must then return
            // null.
            Assert.Null(SycmIndexTransfor.Index2Value("not a query"));
        }

        [Fact]
        public void Getdata2020Old_SendsLongEntriesInChunksAndKeepsOrder()
        {
            // Entry 1 gets 150 indexes cycling through these six, so the expected value at
            // position i is values[i % 6]. Any reordering or loss between chunks shows up in the
            // comparison.
            int[] indexes = { 5, 6, 7, 12, 20, 100 };
            decimal[] values = { 1258.36m, 1420.07m, 1595.33m, 2871.90m, 5123.45m, 30567.80m };
            string query = "arr[0][type]=real_zfzhlzs&arr[0][val][]=5&arr[0][val][]=6&arr[1][type]=uv"
                + string.Concat(Enumerable.Range(0, 150).Select(i => "&arr[1][val][]=" + indexes[i % 6]));

            var data = (List<Dictionary<string, object>>)SycmIndexTransfor.zhishuchachaGetdata2020Old(query)["data"];

            Assert.Equal("zfzhlzs", data[0]["type"]);
            Assert.Equal(new object[] { 1258.36m, 1420.07m }, ((IEnumerable)data[0]["val"]).Cast<object>());
            Assert.Equal("jyzs", data[1]["type"]);
            Assert.Equal(Enumerable.Range(0, 150).Select(i => values[i % 6]), (List<decimal>)data[1]["val"]);

            // Eleven entries check that the two-digit position arr[10] keeps its place at
            // data[10].
            string eleven = string.Join("&", Enumerable.Range(0, 11).Select(i => $"arr[{i}][type]=uv&arr[{i}][val][]=6"));
            var elevenData = (List<Dictionary<string, object>>)SycmIndexTransfor.zhishuchachaGetdata2020Old(eleven)["data"];
            Assert.Equal(11, elevenData.Count);
            Assert.Equal(new object[] { 1420.07m }, ((IEnumerable)elevenData[10]["val"]).Cast<object>());
        }

        [Fact]
        public void GetdataOld2_ReturnsTheTransformReply()
        {
            AssertEntries(SycmIndexTransfor.zhishuchachaGetdataOld2(Query));
        }

        [Fact]
        public void GetdataOld_PostsWithCookiesAndReturnsTheReply()
        {
            AssertEntries(SycmIndexTransfor.zhishuchachaGetdataOld(Query));
        }

        [Fact]
        public void UseCookieRequest_HeadersWithoutCookieLineOrWithPseudoHeaders()
        {
            // The header text has a :authority pseudo-header line and no Cookie line, and only the
            // copied X--Trace header is checked.
            var http = (HttpWebRequest)WebRequest.Create("http://127.0.0.1/getdata.php");

            wx聊天机器人.HttpWeb.UseCookieRequest(http, null, ":authority: 127.0.0.1\nAccept: */*\nX--Trace: 1\n");

            Assert.Equal("1", http.Headers["X--Trace"]);
            // The GET has no body, so the stub's /getdata.php finds no type and answers 400 with
            // an empty body. The test expects getResponseText to give {code:"Error"} for that
            // reply.
            Assert.Equal("{code:\"Error\"}", wx聊天机器人.HttpWeb.getResponseText(http, Encoding.UTF8).Item1);
        }
    }
}
