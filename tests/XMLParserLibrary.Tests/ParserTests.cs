using System.IO;
using XMLParserLibrary;
using XMLParserLibrary.FormatCheckers;
using Xunit;

namespace XMLParserLibrary.Tests
{
    public class ParserTests
    {
        static readonly int[] AllKinds = { 1, 2, 3, 4, 5, 6 };

        static string DataPath(string name) => Path.Combine(Path.GetDirectoryName(typeof(ParserTests).Assembly.Location), "Data", name);

        [Fact]
        public void DocumentOfNoKnownFormatScoresZero()
        {
            var parser = new AHPDFXMLParser("unknown.pdf", DataPath("unknown.xml"), AllKinds);

            Assert.Equal(FormatKind.FormatKinds.UNKNOWN, parser.FormatKind);
            Assert.Equal(0, parser.ParsePoint);
        }

        [Fact]
        public void MissingXmlFileIsSwallowedAndGivesUnknown()
        {
            var parser = new AHPDFXMLParser("missing.pdf", DataPath("missing.xml"), AllKinds);

            Assert.Equal(FormatKind.FormatKinds.UNKNOWN, parser.FormatKind);
            Assert.Equal(0, parser.ParsePoint);
            Assert.Null(parser.OverViewData);
        }
    }
}
