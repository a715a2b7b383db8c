/*
 * Checks BaseBrivora's text helpers: key hashing, DES encryption with a key cut to its first eight
 * characters, hex conversion in a named encoding, and conversion of RMB amounts to upper-case
 * Chinese.
 */
using Xunit;
using Brivora = BaseBrivora.BaseBrivora;

namespace Library.Tests
{
    public class TextRulesTests
    {
        [Fact]
        public void Key_and_des_follow_their_rules()
        {
            Assert.Equal("d41d8cd98f00b204e9800998ecf8427e", Brivora.AddKey(""));
            Assert.Equal("21232f297a57a5a743894a0e4a801fc3", Brivora.AddKey("admin"));
            string secret = Brivora.Encrypt("Brivora8-ignored", "报关单附件 2024");
            // A key longer than eight characters encrypts exactly like its first eight characters.
            Assert.Equal(secret, Brivora.Encrypt("Brivora8", "报关单附件 2024"));
            Assert.Equal("报关单附件 2024", Brivora.Decrypt("Brivora8", secret));
            Assert.NotEqual("报关单附件 2024", Brivora.Decrypt("WrongKey", secret));
            // Input that is not base64 decrypts to "" instead of throwing.
            Assert.Equal("", Brivora.Decrypt("Brivora8", "not base64!"));
        }

        [Fact]
        public void Hex_writes_two_digits_per_byte_and_unhex_reverses_it()
        {
            // Every byte is written as two lowercase digits, so the tab gives "09" with its
            // leading zero.
            Assert.Equal("4109", Brivora.Hex("A\t", "gb2312"));
            Assert.Equal("b8bdbcfe", Brivora.Hex("附件", "gb2312"));
            Assert.Equal("附件A\t1", Brivora.UnHex(Brivora.Hex("附件A\t1", "gb2312"), "gb2312"));
            // Commas and spaces between hex pairs are skipped. A non-hex digit throws
            // ArgumentException.
            Assert.Equal("ABC", Brivora.UnHex("41,42 43", "ascii"));
            Assert.Throws<System.ArgumentException>(() => Brivora.UnHex("4g", "ascii"));
        }

        [Theory]
        [InlineData("1234.56", "壹仟贰佰叁拾肆圆伍角陆分整")]
        [InlineData("100", "壹佰圆整")]
        [InlineData("100000", "壹拾万圆整")]
        [InlineData("10010", "壹万零壹拾圆整")]
        [InlineData("100000000", "壹亿圆整")]
        [InlineData("100000005", "壹亿零伍圆整")]
        [InlineData("10.05", "壹拾圆伍分整")]
        [InlineData("0.5", "零圆伍角整")]
        [InlineData("0", "0.00")]
        [InlineData("-5", "0.00")]
        [InlineData("abc", "0.00")]
        [InlineData("1000000000000", "0.00")]
        public void Amount_becomes_rmb_upper_case(string amount, string expected)
        {
            Assert.Equal(expected, new Brivora().convertUpperChinses(amount));
        }
    }
}
