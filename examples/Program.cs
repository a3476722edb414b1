// Converts an index query through SycmIndexTransfor.zhishuchachaGetdata and prints the result as
// JSON, then round-trips that JSON through SycmDll.AesCrypto.
// Usage: Example.exe "arr[0][type]=jyzs&arr[0][val][]=5&arr[0][val][]=6" [index|rate|field]
using System;
using System.Web.Script.Serialization;
using SycmDll;
using SycmIndexTransform;

namespace Example
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.WriteLine("Usage: Example.exe \"arr[0][type]=jyzs&arr[0][val][]=5\" [index|rate|field]");
                return;
            }
            var result = SycmIndexTransfor.zhishuchachaGetdata(args[0], args.Length > 1 ? args[1] : "index");
            string json = new JavaScriptSerializer().Serialize(result);
            Console.WriteLine(json);

            string hex = AesCrypto.Encrypt2Hex(json);
            Console.WriteLine("AES hex: " + hex);
            Console.WriteLine("decrypted: " + AesCrypto.Decryptor(hex));
        }
    }
}
