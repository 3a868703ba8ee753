/*
 * Checks the MIME-type tables and the egText extraction helpers. The second test writes a CRLF
 * temp file, opens it with egText and compares two modes. Line-by-line extraction yields at most
 * one match per line, while whole-file extraction finds every match and can span line breaks.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using obriLix.bravaNix;
using Xunit;

namespace obriLix.Tests
{
    public class TextTests
    {
        [Fact]
        public void MIME_types_are_found_from_extensions_and_back()
        {
            // Extension lookup ignores case and the leading dot, and an unknown extension yields
            // "". The reverse lookup is case-sensitive.
            Assert.Equal("application/pdf", egMimeType.FileType2MimeType(".PDF"));
            Assert.Equal("", egMimeType.FileType2MimeType("unknown"));
            Assert.Equal("application/octet-stream", egMimeType.FileType2MimeType_DefaultMimeTypeBinary("unknown"));
            Assert.Equal("jpe", egMimeType.MimeType2FileType("image/jpeg"));
            Assert.Equal("", egMimeType.MimeType2FileType("IMAGE/JPEG"));
        }

        [Fact]
        public void Text_is_extracted_between_patterns_line_by_line_and_across_the_whole_file()
        {
            string path = Path.GetTempFileName();
            // The third line holds two ids, which is where line-by-line and whole-file results
            // differ: 42,42,7 versus 42,5,7.
            System.IO.File.WriteAllText(path, "Id: 42;\r\nName: Ann Smith \r\nId: 42; Id: 5;\r\nId:7;\r\n<b>x\r\n</b><b>y</b>");
            var text = new egText();
            text.Open(path, true);

            // The match is case-sensitive unless IgnoreCase is passed, so the lowercase pattern
            // finds nothing under None.
            Assert.Equal("42", text.ExtractData_FirstTrim_MethodLineByLine("id:", ";", RegexOptions.IgnoreCase));
            Assert.Null(text.ExtractData_FirstTrim_MethodLineByLine("id:", ";", RegexOptions.None));
            Assert.Equal(new List<string> { "42", "42", "7" }, text.ExtractData_AllTrim_MethodLineByLine("Id:", ";", RegexOptions.None));
            Assert.Equal(new List<string> { "42", "7" }, text.ExtractData_AllUniqueTrim_MethodLineByLine("Id:", ";", RegexOptions.None));
            // The "{crlf}" end pattern stops at the line break. The non-trim variant keeps the
            // surrounding spaces.
            Assert.Equal(new List<string> { " Ann Smith " }, text.ExtractData_All_MethodLineByLine("Name:", "{crlf}", RegexOptions.None));

            Assert.Equal("Ann Smith", text.ExtractData_FirstTrim_MethodWholeFileText("Name:", "{crlf}", RegexOptions.None));
            Assert.Equal(new List<string> { "42", "5", "7" }, text.ExtractData_AllUniqueTrim_MethodWholeFileText("Id:", ";", RegexOptions.None));
            // "<b>x\r\n</b>" still yields "x" because whole-text mode spans lines and trims the
            // result.
            Assert.Equal(new List<string> { "x", "y" }, egText.ExtractData_AllUniqueTrim_MethodWholeText(text.FileText, "<b>", "</b>", RegexOptions.None));
            // Start/end pairs are tried in order. "<i>" is absent, so the "<b>" pair supplies "x".
            Assert.Equal("x", egText.ExtractData_FirstTrim_FirstStartEndFields_MethodWholeText(text.FileText, new List<string> { "<i>", "<b>" }, new List<string> { "</i>", "</b>" }, RegexOptions.None));

            Assert.True(text.Contains("Ann"));
            Assert.False(text.Contains("Bob"));
            text.Close();
            System.IO.File.Delete(path);
        }
    }
}
