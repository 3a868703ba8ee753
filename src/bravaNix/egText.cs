/*
 * Opens one text file and extracts the text that lies between a start pattern and an end pattern,
 * either line by line from the open reader or across a whole string. Open must be called first,
 * because the file properties and the line-by-line methods use the FileInfo and StreamReader it
 * creates. The line-by-line methods rewind the reader on every call, so they can run repeatedly.
 * The whole-file methods work on FileText, which is filled only by ReadFileText or by Open with
 * readFileText set. The named wrappers are fixed combinations of the first-only, skip-duplicates
 * and trim flags of the two core extraction methods, and {lf}-style placeholders in patterns are
 * turned into control characters first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace obriLix.bravaNix
{
    public class egText
    {
        /// <summary>
        /// Replacement texts for the placeholders handled by ReplaceSpecialFlags.
        /// </summary>
        private const string ENTER_X2 = "\r\r";
        private const string SPACE_X3 = "   ";
        private const string LF = "\n";
        private const string CR = "\r";
        private const string CRLF = "\r\n";

        private StreamReader _streamReader;
        private FileInfo _FileInfo;
        /// <summary>
        /// Stays empty until ReadFileText runs, so whole-file extraction before that returns an
        /// empty list.
        /// </summary>
        private string _FileText = "";
        private string _PathToFile = "";

        public egText()
        {
        }

        public void Open(string PathToFile)
        {
            Open(PathToFile, false);
        }

        public string PathToFile
        {
            get
            {
                return _PathToFile;
            }
        }

        #region File
        public string FileExtenstion
        {
            get
            {
                // The extension includes the leading dot, e.g. ".txt", and is empty for a name
                // without one.
                return _FileInfo.Extension;
            }
        }

        /// <summary>
        /// Only the trailing extension is removed, e.g. "notes.txt" with ".txt" gives "notes" and
        /// "notes.txt.txt" gives "notes.txt".
        /// </summary>
        public string FileNameWithoutExtenstion
        {
            get
            {
                return FileName.Substring(0, FileName.Length - FileExtenstion.Length);
            }
        }

        public string FileName
        {
            get
            {
                return _FileInfo.Name;
            }
        }

        public long FileLength
        {
            get
            {
                // FileInfo.Length throws for a file that does not exist.
                return _FileInfo.Length;
            }
        }
        #endregion

        /// <summary>
        /// Any reader from an earlier Open is closed before the new file is opened, so one instance
        /// can be reused for several files in turn.
        /// </summary>
        public void Open(string pathToFile, bool readFileText)
        {
            _PathToFile = pathToFile;
            _FileInfo = new FileInfo(PathToFile);

            if (_streamReader != null)
            {
                Close();
            }
            // File.OpenText throws if the file does not exist.
            _streamReader = File.OpenText(PathToFile);
            if (readFileText)
            {
                ReadFileText();
            }
        }

        public string FileText
        {
            get
            {
                return _FileText;
            }
        }

        /// <summary>
        /// ReadLine strips line endings, so an end field made only of a line break could never be
        /// found inside a line. Such an end field instead means "up to the end of the line".
        /// </summary>
        private bool IsSpecialFlagEndLine(string field)
        {
            return (field == LF || field == CR || field == CRLF);
        }

        /// <summary>
        /// A plain case-sensitive substring test on each line, stopping at the first line that
        /// contains value.
        /// </summary>
        public bool Contains(string value)
        {
            bool answ = false;
            // The reader buffers ahead, so its buffer must be discarded before the underlying
            // stream is rewound; otherwise stale characters would be read after the seek.
            _streamReader.DiscardBufferedData();
            _streamReader.BaseStream.Seek(0, SeekOrigin.Begin);
            while (!_streamReader.EndOfStream)
            {
                string line = _streamReader.ReadLine();
                if (line.Contains(value))
                {
                    answ = true;
                    break;
                }
            }
            return answ;
        }

        /// <summary>
        /// Returns null when nothing is found.
        /// </summary>
        public string ExtractData_FirstTrim_MethodLineByLine(string startField, string endField, RegexOptions comparisonType)
        {
            string answ = null;
            List<string> list = ExtractData_MethodLineByLine(startField, endField, true, comparisonType, true, true, true);
            if(list.Count > 0)
            {
                answ = list[0];
            }
            return answ;
        }

        public List<string> ExtractData_AllUniqueTrim_MethodLineByLine(string startField, string endField, RegexOptions comparisonType)
        {
            return ExtractData_MethodLineByLine(startField, endField, true, comparisonType, false, true, true);
        }

        public List<string> ExtractData_AllTrim_MethodLineByLine(string startField, string endField, RegexOptions comparisonType)
        {
            return ExtractData_MethodLineByLine(startField, endField, true, comparisonType, false, false, true);
        }

        public List<string> ExtractData_All_MethodLineByLine(string startField, string endField, RegexOptions comparisonType)
        {
            return ExtractData_MethodLineByLine(startField, endField, true, comparisonType, false, false, false);
        }

        /// <summary>
        /// Trimming happens before the duplicate check, so " a" and "a " count as one value when
        /// both flags are set. Returns the same list it was given.
        /// </summary>
        private static List<string> AddToList(List<string> list, string Value, bool SkipDuplicates, bool Trim)
        {
            string tmp = Value;
            if (Trim == true) { tmp = Value.Trim(); }
            if (SkipDuplicates)
            {
                if (list.Contains(tmp) == false) { list.Add(tmp); }
            }
            else
            {
                list.Add(tmp);
            }
            return list;
        }

        /// <summary>
        /// startField and endField are regular expressions, so characters such as ".", "(" or "?"
        /// must be escaped to match literally. Only the first start match on each line is used, so
        /// a line yields at most one value.
        /// </summary>
        public List<string> ExtractData_MethodLineByLine(string StartField, string EndField, bool ReplaceSpecialChars, RegexOptions comparisonType, bool ExtractOnlyFirstOccurance, bool SkipDuplicates, bool Trim)
        {
            string startField = StartField;
            string endField = EndField;
            if (ReplaceSpecialChars)
            {
                startField = ReplaceSpecialFlags(StartField);
                endField = ReplaceSpecialFlags(EndField);
            }

            List<string> answ = new List<string>();
            _streamReader.DiscardBufferedData();
            _streamReader.BaseStream.Seek(0, SeekOrigin.Begin);
            _streamReader.BaseStream.Position = 0;
            while (!_streamReader.EndOfStream)
            {
                string line = _streamReader.ReadLine();
                Regex regex = new Regex(startField, comparisonType);
                Match match = regex.Match(line); // we start in the beginning of every line
                int start = 0;
                if (match.Success)
                {
                    start = match.Index + match.Length;
                    if (IsSpecialFlagEndLine(endField)) // we need everything to the end of the line
                    {
                        string v1 = line.Substring(start);
                        answ = AddToList(answ, v1, SkipDuplicates, Trim);
                        if (ExtractOnlyFirstOccurance) { break; }
                    }
                    else // we need to search for endField
                    {
                        regex = new Regex(endField, comparisonType);
                        match = regex.Match(line, start); // we start extracting everything after startField
                        if (match.Success)
                        {
                            int end = match.Index;
                            // A value is taken only when something lies between the two matches;
                            // an end match directly after the start gives no value. Example:
                            // "Name: Bob;" with start "Name:" and end ";" gives " Bob", or "Bob"
                            // when trimmed.
                            if (end > start)
                            {
                                string v1 = line.Substring(start, end - start);
                                answ = AddToList(answ, v1, SkipDuplicates, Trim);
                                if (ExtractOnlyFirstOccurance) { break; }
                            }
                        }
                    }
                }
            }
            return answ;
        }

        //*****************************************
        // Start of the methods for the Whole File Text
        //*****************************************
        public List<string> ExtractData_AllUniqueTrim_MethodWholeFileText(string startField, string endField, RegexOptions comparisonType)
        {
            // The whole-file wrappers pass _FileText to the static whole-text methods, with the
            // same flag combinations as their line-by-line counterparts.
            return ExtractData_AllUniqueTrim_MethodWholeText(_FileText, startField, endField, comparisonType);
        }

        public string ExtractData_FirstTrim_MethodWholeFileText(string startField, string endField, RegexOptions comparisonType)
        {
            return ExtractData_FirstTrim_MethodWholeText(_FileText, startField, endField, comparisonType);
        }

        public string ExtractData_First_MethodWholeFileText(string startField, string endField, RegexOptions comparisonType)
        {
            return ExtractData_First_MethodWholeText(_FileText, startField, endField, comparisonType);
        }

        public List<string> ExtractData_MethodWholeFileText(string StartField, string EndField, bool ReplaceSpecialChars, RegexOptions comparisonType, bool ExtractOnlyFirstOccurance, bool SkipDuplicates, bool Trim)
        {
            return ExtractData_MethodWholeText(_FileText, StartField, EndField, ReplaceSpecialChars, comparisonType, ExtractOnlyFirstOccurance, SkipDuplicates, Trim);
        }

        public static List<string> ExtractData_AllUniqueTrim_MethodWholeText(string Text, string startField, string endField, RegexOptions comparisonType)
        {
            return ExtractData_MethodWholeText(Text, startField, endField, true, comparisonType, false, true, true);
        }

        public static List<string> ExtractData_AllUnique_MethodWholeText(string Text, string startField, string endField, RegexOptions comparisonType)
        {
            return ExtractData_MethodWholeText(Text, startField, endField, true, comparisonType, false, true, false);
        }

        /// <summary>
        /// Tries each start/end pair in order and returns the first non-empty trimmed result. When
        /// no pair gives one, the last pair's null or empty result is returned.
        /// </summary>
        public static string ExtractData_FirstTrim_FirstStartEndFields_MethodWholeText(string text, List<string> startFields, List<string> endFields, RegexOptions comparisonType)
        {
            // The lists are paired by index, so their counts must agree.
            if (startFields.Count != endFields.Count) { throw new Exception("startFields.Count != endFields.Count"); }

            string answ = null;

            for (int i = 0; i < startFields.Count; i++)
            { 
                string startField = startFields[i];
                string endField = endFields[i];
                answ = ExtractData_FirstTrim_MethodWholeText(text, startField, endField, comparisonType);
                if (!string.IsNullOrEmpty(answ))
                {
                    break;
                }
            }

            return answ;
        }

        public static string ExtractData_FirstTrim_MethodWholeText(string Text, string startField, string endField, RegexOptions comparisonType)
        {
            string answ = null;
            List<string> list = ExtractData_MethodWholeText(Text, startField, endField, true, comparisonType, true, true, true);
            if(list.Count > 0)
            {
                answ = list[0];
            }
            return answ;
        }

        public static string ExtractData_First_MethodWholeText(string Text, string startField, string endField, RegexOptions comparisonType)
        {
            string answ = null;
            List<string> list = ExtractData_MethodWholeText(Text, startField, endField, true, comparisonType, true, true, false);
            if (list.Count > 0)
            {
                answ = list[0];
            }
            return answ;
        }

        /// <summary>
        /// Unlike the line-by-line method, this uses every start match and does not split the text.
        /// A line-break placeholder in endField therefore matches an actual line break instead of
        /// meaning "end of line".
        /// </summary>
        public static List<string> ExtractData_MethodWholeText(string Text, string StartField, string EndField, bool ReplaceSpecialChars, RegexOptions comparisonType, bool ExtractOnlyFirstOccurance, bool SkipDuplicates, bool Trim)
        {
            List<string> answ = new List<string> ();

            string startField = StartField;
            string endField = EndField;
            if (ReplaceSpecialChars)
            {
                startField = ReplaceSpecialFlags(StartField);
                endField = ReplaceSpecialFlags(EndField);
            }

            Regex regex = new Regex(startField, comparisonType);
            Match match = regex.Match(Text); 
            int start = 0;
            while(match.Success) // we start in the beginning of Text only for Start Field
            {
                start = match.Index + match.Length;
                Regex endRegex = new Regex(endField, comparisonType);
                Match endMatch = endRegex.Match(Text, start); // we start extracting everything after startField
                if (endMatch.Success)
                {
                    int end = endMatch.Index;
                    if (end > start)
                    {
                        string v1 = Text.Substring(start, end - start);
                        answ = AddToList(answ, v1, SkipDuplicates, Trim);
                        if (ExtractOnlyFirstOccurance) { break; }
                    }
                }
                // The next start match is searched for after the previous start match, not after
                // its end match, so values can overlap. For example, "<a>1<a>2</a>" with start
                // "<a>" and end "</a>" gives "1<a>2" and then "2".
                match = match.NextMatch();
            }
            return answ;
        }
        //*****************************************
        // End of the methods for the Whole File Text
        //*****************************************

        //****************************
        // Start Read the whole text if the file into _FileText.
        //****************************
        public void ReadFileText()
        {
            // Reads from wherever the reader currently stands, so after a line-by-line call that
            // stopped partway it gets only the unread rest. Call it straight after Open.
            _FileText = _streamReader.ReadToEnd();
        }
        //****************************
        // End Read the whole text if the file into _FileText.
        //****************************

        public void Close()
        {
            _streamReader.Close();
        }

        //************************************************
        // Start Replace special flags and methods
        //************************************************
        public static string ReplaceSpecialFlags(string input)
        {
            string text = input;

            // Placeholders are matched exactly and case-sensitively. "{crlf}" is untouched by the
            // "{cr}" replacement, because "{cr}" needs the closing brace right after "cr".
            text = text.Replace("{enter_x2}", ENTER_X2);
            text = text.Replace("{space_x3}", SPACE_X3);
            text = text.Replace("{lf}", LF);
            text = text.Replace("{cr}", CR);
            text = text.Replace("{crlf}", CRLF);
            return text;
        }
        //************************************************
        // End Replace special flags and methods
        //************************************************
    }
}
