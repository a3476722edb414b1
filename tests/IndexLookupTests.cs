/*
 * Runs zhishuchachaGetdata in its index, rate and field modes against the in-process SQL Server
 * stub and the values in its data files. The tests check that entries keep their order, that an
 * index absent from the table comes back as "", that field keys are looked up as text, and that a
 * non-numeric index throws FormatException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SycmIndexTransform;
using Xunit;

namespace SycmTests
{
    /// <summary>zhishuchachaGetdata against the SQL Server stand-in, started in-process.</summary>
    public class IndexLookupTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so Start runs every time, but it loads the
        /// data and opens the servers only once per process.
        /// </summary>
        public IndexLookupTests()
        {
            StandIn.StandInServer.Start();
        }

        private static List<Dictionary<string, object>> Data(Dictionary<string, object> result)
        {
            return (List<Dictionary<string, object>>)result["data"];
        }

        [Fact]
        public void Index_ConvertsEachEntryInOrder_AbsentAsEmpty()
        {
            // The keys are percent-encoded. The real_zfzhlzs type is expected back as zfzhlzs and
            // uv as jyzs, and index 9, which the table lacks, as "".
            string query = "arr%5B0%5D%5Btype%5D=real_zfzhlzs&arr%5B0%5D%5Bval%5D%5B%5D=5&arr%5B0%5D%5Bval%5D%5B%5D=6"
                + "&arr%5B1%5D%5Btype%5D=uv&arr%5B1%5D%5Bval%5D%5B%5D=7&arr%5B1%5D%5Bval%5D%5B%5D=9&arr%5B1%5D%5Bval%5D%5B%5D=12";

            var data = Data(SycmIndexTransfor.zhishuchachaGetdata(query));

            Assert.Equal(2, data.Count);
            Assert.Equal("zfzhlzs", data[0]["type"]);
            Assert.Equal(new List<string> { "1258.36", "1420.07" }, data[0]["val"]);
            Assert.Equal("jyzs", data[1]["type"]);
            Assert.Equal(new List<string> { "1595.33", "", "2871.90" }, data[1]["val"]);

            // With eleven entries the last one has a two-digit position, arr[10], and only it
            // carries index 20, so its value must land at data[10].
            string eleven = string.Join("&", Enumerable.Range(0, 11).Select(i => $"arr[{i}][type]=uv&arr[{i}][val][]={(i == 10 ? 20 : 5)}"));
            var elevenData = Data(SycmIndexTransfor.zhishuchachaGetdata(eleven));
            Assert.Equal(11, elevenData.Count);
            Assert.Equal(new List<string> { "5123.45" }, elevenData[10]["val"]);
        }

        [Fact]
        public void Rate_ComputesValuesMissingFromTheTable()
        {
            var data = Data(SycmIndexTransfor.zhishuchachaGetdata("arr[0][type]=jyzs&arr[0][val][]=3693&arr[0][val][]=3700", "rate"));

            // The second expected value is the current culture's text for 100.27, while the first
            // is fixed text.
            Assert.Equal(new List<string> { "99.99", (100.27).ToString() }, data[0]["val"]);
        }

        [Fact]
        public void Field_LooksUpKeysAsText()
        {
            var data = Data(SycmIndexTransfor.zhishuchachaGetdata("arr[0][type]=jyzs&arr[0][val][]=payAmt&arr[0][val][]=uv", "field"));

            Assert.Equal(new List<string> { "支付金额", "访客数" }, data[0]["val"]);
        }

        [Fact]
        public void Index_ValueThatIsNotANumber_ThrowsFormatException()
        {
            Assert.Throws<FormatException>(() => SycmIndexTransfor.zhishuchachaGetdata("arr[0][type]=jyzs&arr[0][val][]=abc"));
        }
    }
}
