/*
 * Checks that text encrypted to hex by AesCrypto comes back unchanged through each of its
 * decryptors. It also checks that the hex and Base64 forms agree, and that the hex helpers write
 * upper-case digits and reject an odd-length string.
 */
using System;
using SycmDll;
using Xunit;

namespace SycmTests
{
    public class AesCryptoTests
    {
        private const string Text = "指数转换 index 3700 → 100.27";

        [Fact]
        public void Encrypt2Hex_RoundTripsThroughEachDecryptor()
        {
            string hex = AesCrypto.Encrypt2Hex(Text);

            Assert.Equal(Text, AesCrypto.Decryptor(hex));
            Assert.Equal(Text, new AesCrypto().ExcelDecryptor(hex));
            Assert.Equal(Text, AesCrypto.Decryptored(hex));
            // Encrypt must give the Base64 form of the same ciphertext bytes that Encrypt2Hex
            // writes as hex.
            Assert.Equal(AesCrypto.Encrypt(Text), AesCrypto.HexToBase64(hex));
        }

        [Fact]
        public void HexHelpers_AgreeAndRejectOddLength()
        {
            byte[] bytes = { 0x00, 0x0F, 0xA5, 0xFF, 0x7E };
            string hex = AesCrypto.ToBase16String(bytes);

            Assert.Equal("000FA5FF7E", hex);
            Assert.Equal(Convert.ToBase64String(bytes), AesCrypto.HexToBase64(hex));
            Assert.Equal(bytes, AesCrypto.HexStringToBytes(hex));
            Assert.Throws<ArgumentException>(() => AesCrypto.HexStringToBytes("ABC"));
        }
    }
}
