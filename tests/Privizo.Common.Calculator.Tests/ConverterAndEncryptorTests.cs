/*
 * Checks the text-to-number converters, the display formatters and the file encryptor. Each is
 * called directly, and the only state involved is the temporary file, which the encryptor test
 * creates and deletes.
 */
using System;
using System.IO;
using System.Text;
using Privizo.Common.Converter;
using Privizo.Common.Encryptor;
using Xunit;

namespace Privizo.Common.Calculator.Tests
{
    public class ConverterAndEncryptorTests
    {
        [Fact]
        public void TextBecomesNumbersWithZeroOnFailure()
        {
            // Text that does not parse gives zero instead of an error, whether it has trailing
            // letters, lies past the short range or is blank. Decimal text may use an exponent.
            Assert.Equal(12, TypeConverter.ConvertStringToInt("12"));
            Assert.Equal(0, TypeConverter.ConvertStringToInt("12a"));
            Assert.Equal((short)0, TypeConverter.ConvertStringToShort("70000"));
            Assert.Equal(0.00001m, TypeConverter.ConvertStringToDecimal("1E-05"));
            Assert.Equal(0m, TypeConverter.ConvertStringToDecimal(" "));
        }

        [Fact]
        public void DisplayFormats()
        {
            // Column numbers map to letters as spreadsheet columns do, so 26 is Z and 27 is AA,
            // and false gives lower case. Year and month strings pad the month with a space,
            // DateTime input pads it with a zero, DateTime.MinValue shows as a dash, and revision
            // 0 drops the revision suffix.
            Assert.Equal(new[] { "A", "Z", "AA", "ab" }, new[] { FormatConverter.C1ToA1(1, true), FormatConverter.C1ToA1(26, true), FormatConverter.C1ToA1(27, true), FormatConverter.C1ToA1(28, false) });
            Assert.Equal("平成30年 4月 rev. 2", FormatConverter.GetDisplayJapaneseCalendarYear("2018", "4", 2));
            Assert.Equal("平成30年04月", FormatConverter.GetDisplayJapaneseCalendarYear(new DateTime(2018, 4, 1)));
            Assert.Equal("-", FormatConverter.GetDisplayJapaneseCalendarYear(DateTime.MinValue));
            Assert.Equal("令和元年5月1日", FormatConverter.ConvertJpDateString(new DateTime(2019, 5, 1)));
            Assert.Equal("2024年 4月", FormatConverter.GetDisplayYear("2024", "4", 0));
        }

        [Fact]
        public void EncryptedFileIsReadBack()
        {
            var path = Path.GetTempFileName();
            // The finally block deletes the temporary file even when an assertion fails.
            try
            {
                var content = Encoding.UTF8.GetBytes("{\"name\":\"見積\"}");
                var encryptor = new FileEncryptor();

                // The bytes on disk must differ from the input, and decryption must give the input
                // back exactly.
                Assert.True(encryptor.SaveFileAndEncrypt(path, new MemoryStream(content)));
                Assert.True(encryptor.IsCheckEncryptFile(path));
                Assert.NotEqual(content, File.ReadAllBytes(path));
                Assert.Equal(content, encryptor.ReadFileAndDecrypt(path).ToArray());
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
