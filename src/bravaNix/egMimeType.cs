/*
 * Maps file extensions to MIME types and back, using a fixed in-memory table. Every instance fills
 * its own list of extension and type pairs when constructed. If it is given a value and a
 * direction, it then stores that value and the looked-up counterpart in the public FileType and
 * MimeType fields. The static helpers build a throwaway instance per call, normalise extensions,
 * and fall back to a default when no entry matches. Lookups use exact string comparison, and a
 * miss yields an empty string rather than an error.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace obriLix.bravaNix
{
    public class egMimeType
    {
        /// <summary>
        /// Selects the direction the value constructor converts in: from an extension to a MIME
        /// type, or the reverse.
        /// </summary>
        public enum enumValueType
        {
            FileType,
            MimeType
        }
        /// <summary>
        /// One table row, pairing an extension without a dot with its MIME type. A pair of two
        /// empty strings serves as the not-found result of both searches.
        /// </summary>
        private struct structMimeType
        {
            public structMimeType(string fileType, string mimeType)
            {
                FileType = fileType;
                MimeType = mimeType;
            }
            public string FileType;
            public string MimeType;
        }
        /// <summary>
        /// These public result fields stay empty until the value constructor fills them. After a
        /// failed lookup, the looked-up side stays empty while the given side keeps the input.
        /// </summary>
        public string FileType="";
        public string MimeType="";

        /// <summary>
        /// Each instance has its own table and nothing is shared, so every construction, including
        /// every static helper call, rebuilds the whole list.
        /// </summary>
        List<structMimeType> _mimeTypes = new List<structMimeType>();
        /// <summary>
        /// Only loads the table; FileType and MimeType remain empty strings.
        /// </summary>
        public egMimeType()
        {
            InitMimeTypes();
        }

        /// <summary>
        /// Loads the table first through this(), then converts the value in the chosen direction.
        /// The value is used exactly as given, with no trimming, dot removal or case change, so
        /// "JPG" or ".jpg" finds nothing here. The static FileType2MimeType does that normalising
        /// before calling in.
        /// </summary>
        public egMimeType(string  value, enumValueType type)
            :this()
        {
            switch (type)
            {
                case enumValueType.FileType:
                    FileType = value;
                    // On a miss MimeType becomes empty, while FileType keeps the value passed in.
                    MimeType = _fileType2MimeType(FileType);
                    break;
                case enumValueType.MimeType:
                    MimeType = value;
                    // On a miss FileType becomes empty, while MimeType keeps the value passed in.
                    FileType = _mimeType2FileType(MimeType);
                    break;
                // Reached only for a cast enum value outside the two named ones, which leaves both
                // fields empty.
                default:
                    break;
            }
        }

        /// <summary>
        /// Searches the list linearly by exact, case-sensitive extension. A miss returns the empty
        /// pair, so "xyz" gives "chemical/x-xyz" but "XYZ" gives an empty MIME type.
        /// </summary>
        private structMimeType FindByFileType(string FileType)
        {
            var d = new structMimeType("", "");
            // Exists runs first because Single throws when nothing matches. Single also throws if
            // two rows ever share an extension, so each extension must stay unique in
            // InitMimeTypes.
            if (_mimeTypes.Exists(m =>m.FileType == FileType))
            {
                d = _mimeTypes.Where(m => m.FileType == FileType).Single();
            }
            return d;
        }

        /// <summary>
        /// Searches in reverse, by exact MIME type. Many extensions share a type, and the earliest
        /// row wins: "image/jpeg" gives "jpe", "text/plain" gives "asc", and
        /// "application/octet-stream" gives "bin".
        /// </summary>
        private structMimeType FindByMimeType(string MimeType)
        {
            var d = new structMimeType("", "");
            // The Exists check guards First, which would throw on an empty match; with it, a miss
            // returns the empty pair.
            if (_mimeTypes.Exists(m => m.MimeType == MimeType))
            {
                d = _mimeTypes.Where(m => m.MimeType == MimeType).First();
            }
            return d;
        }


        /// <summary>
        /// Keeps only the MIME half of the matching row, or an empty string on a miss.
        /// </summary>
        private string _fileType2MimeType(string FileType)
        {
            return FindByFileType(FileType).MimeType;
        }

        /// <summary>
        /// Keeps only the extension half of the first matching row, or an empty string on a miss.
        /// </summary>
        private string _mimeType2FileType(string MimeType)
        {
            return FindByMimeType(MimeType).FileType;
        }


        #region Public Static methods
        /// <summary>
        /// Uses an empty default, so an unknown extension yields an empty string.
        /// </summary>
        public static string FileType2MimeType(string FileType)
        {
            return FileType2MimeType(FileType,"");
        }
        /// <summary>
        /// Takes its default from the table's own "bin" row, application/octet-stream, so unknown
        /// extensions come back as generic binary. This depends on the "bin" row staying in the
        /// table.
        /// </summary>
        public static string FileType2MimeType_DefaultMimeTypeBinary(string FileType)
        {
            return FileType2MimeType(FileType,FileType2MimeType("bin"));
        }

        /// <summary>
        /// Normalises the extension by deleting every dot and lowercasing, then looks it up: ".PDF"
        /// becomes "pdf" and gives "application/pdf". Because every dot is removed, "tar.gz"
        /// becomes "targz", finds no row and returns DefaultMimeType. A null FileType throws at
        /// Replace.
        /// </summary>
        public static string FileType2MimeType(string FileType, string DefaultMimeType)
        {
            var result = DefaultMimeType;
            var d = new egMimeType(FileType.Replace(".", "").ToLowerInvariant(), enumValueType.FileType);
            // An empty MIME type means no row matched, so the caller's default is kept, even when
            // that default is null or empty.
            if (!string.IsNullOrEmpty(d.MimeType))
            {
                result = d.MimeType;
            }
            return result;
        }

        public static string MimeType2FileType(string MimeType)
        {
            // Does no normalising, so case and any parameters must match the table exactly.
            // "image/JPEG" or "text/plain; charset=utf-8" therefore return an empty string.
            var d = new egMimeType(MimeType, enumValueType.MimeType);
            return d.FileType;
        }
        #endregion

        /// <summary>
        /// Fills the table in alphabetical order of extension. Row order matters only for reverse
        /// lookups, where the first row carrying a given MIME type wins.
        /// </summary>
        private void InitMimeTypes()
        {
            _mimeTypes.Add(new structMimeType("ai","application/postscript"));
_mimeTypes.Add(new structMimeType("aif","audio/x-aiff"));
_mimeTypes.Add(new structMimeType("aifc","audio/x-aiff"));
_mimeTypes.Add(new structMimeType("aiff","audio/x-aiff"));
// Comes before "txt", so MimeType2FileType("text/plain") returns "asc".
_mimeTypes.Add(new structMimeType("asc","text/plain"));
_mimeTypes.Add(new structMimeType("atom","application/atom+xml"));
_mimeTypes.Add(new structMimeType("au","audio/basic"));
_mimeTypes.Add(new structMimeType("avi","video/x-msvideo"));
_mimeTypes.Add(new structMimeType("bcpio","application/x-bcpio"));
// Read back by FileType2MimeType_DefaultMimeTypeBinary as the fallback type. As the first
// octet-stream row, it is also what "application/octet-stream" maps back to.
_mimeTypes.Add(new structMimeType("bin","application/octet-stream"));
_mimeTypes.Add(new structMimeType("bmp","image/bmp"));
_mimeTypes.Add(new structMimeType("cdf","application/x-netcdf"));
_mimeTypes.Add(new structMimeType("cgm","image/cgm"));
_mimeTypes.Add(new structMimeType("class","application/octet-stream"));
_mimeTypes.Add(new structMimeType("cpio","application/x-cpio"));
_mimeTypes.Add(new structMimeType("cpt","application/mac-compactpro"));
_mimeTypes.Add(new structMimeType("csh","application/x-csh"));
_mimeTypes.Add(new structMimeType("css","text/css"));
_mimeTypes.Add(new structMimeType("dcr","application/x-director"));
_mimeTypes.Add(new structMimeType("dif","video/x-dv"));
_mimeTypes.Add(new structMimeType("dir","application/x-director"));
_mimeTypes.Add(new structMimeType("djv","image/vnd.djvu"));
_mimeTypes.Add(new structMimeType("djvu","image/vnd.djvu"));
_mimeTypes.Add(new structMimeType("dll","application/octet-stream"));
_mimeTypes.Add(new structMimeType("dmg","application/octet-stream"));
_mimeTypes.Add(new structMimeType("dms","application/octet-stream"));
_mimeTypes.Add(new structMimeType("doc","application/msword"));
// The Open XML types sit beside the older binary formats under separate types, so "doc" and "docx"
// stay distinct in both directions.
_mimeTypes.Add(new structMimeType("docx","application/vnd.openxmlformats-officedocument.wordprocessingml.document"));
_mimeTypes.Add(new structMimeType("dotx","application/vnd.openxmlformats-officedocument.wordprocessingml.template"));
_mimeTypes.Add(new structMimeType("dtd","application/xml-dtd"));
_mimeTypes.Add(new structMimeType("dv","video/x-dv"));
_mimeTypes.Add(new structMimeType("dvi","application/x-dvi"));
_mimeTypes.Add(new structMimeType("dxr","application/x-director"));
_mimeTypes.Add(new structMimeType("eps","application/postscript"));
_mimeTypes.Add(new structMimeType("etx","text/x-setext"));
_mimeTypes.Add(new structMimeType("exe","application/octet-stream"));
_mimeTypes.Add(new structMimeType("ez","application/andrew-inset"));
_mimeTypes.Add(new structMimeType("gif","image/gif"));
_mimeTypes.Add(new structMimeType("gram","application/srgs"));
_mimeTypes.Add(new structMimeType("grxml","application/srgs+xml"));
_mimeTypes.Add(new structMimeType("gtar","application/x-gtar"));
_mimeTypes.Add(new structMimeType("hdf","application/x-hdf"));
_mimeTypes.Add(new structMimeType("hqx","application/mac-binhex40"));
// Comes before "html", so "text/html" maps back to "htm".
_mimeTypes.Add(new structMimeType("htm","text/html"));
_mimeTypes.Add(new structMimeType("html","text/html"));
_mimeTypes.Add(new structMimeType("ice","x-conference/x-cooltalk"));
_mimeTypes.Add(new structMimeType("ico","image/x-icon"));
_mimeTypes.Add(new structMimeType("ics","text/calendar"));
_mimeTypes.Add(new structMimeType("ief","image/ief"));
_mimeTypes.Add(new structMimeType("ifb","text/calendar"));
_mimeTypes.Add(new structMimeType("iges","model/iges"));
_mimeTypes.Add(new structMimeType("igs","model/iges"));
_mimeTypes.Add(new structMimeType("jnlp","application/x-java-jnlp-file"));
_mimeTypes.Add(new structMimeType("jp2","image/jp2"));
// First of the three JPEG rows, so a reverse lookup of "image/jpeg" returns "jpe", not "jpg".
_mimeTypes.Add(new structMimeType("jpe","image/jpeg"));
_mimeTypes.Add(new structMimeType("jpeg","image/jpeg"));
_mimeTypes.Add(new structMimeType("jpg","image/jpeg"));
_mimeTypes.Add(new structMimeType("js","application/x-javascript"));
_mimeTypes.Add(new structMimeType("kar","audio/midi"));
_mimeTypes.Add(new structMimeType("latex","application/x-latex"));
_mimeTypes.Add(new structMimeType("lha","application/octet-stream"));
_mimeTypes.Add(new structMimeType("lzh","application/octet-stream"));
_mimeTypes.Add(new structMimeType("m3u","audio/x-mpegurl"));
_mimeTypes.Add(new structMimeType("m4a","audio/mp4a-latm"));
_mimeTypes.Add(new structMimeType("m4b","audio/mp4a-latm"));
_mimeTypes.Add(new structMimeType("m4p","audio/mp4a-latm"));
_mimeTypes.Add(new structMimeType("m4u","video/vnd.mpegurl"));
_mimeTypes.Add(new structMimeType("m4v","video/x-m4v"));
_mimeTypes.Add(new structMimeType("mac","image/x-macpaint"));
_mimeTypes.Add(new structMimeType("man","application/x-troff-man"));
_mimeTypes.Add(new structMimeType("mathml","application/mathml+xml"));
_mimeTypes.Add(new structMimeType("me","application/x-troff-me"));
_mimeTypes.Add(new structMimeType("mesh","model/mesh"));
_mimeTypes.Add(new structMimeType("mid","audio/midi"));
_mimeTypes.Add(new structMimeType("midi","audio/midi"));
_mimeTypes.Add(new structMimeType("mif","application/vnd.mif"));
// Shares video/quicktime with "qt" further down, so that type maps back to "mov".
_mimeTypes.Add(new structMimeType("mov","video/quicktime"));
_mimeTypes.Add(new structMimeType("movie","video/x-sgi-movie"));
_mimeTypes.Add(new structMimeType("mp2","audio/mpeg"));
_mimeTypes.Add(new structMimeType("mp3","audio/mpeg"));
_mimeTypes.Add(new structMimeType("mp4","video/mp4"));
_mimeTypes.Add(new structMimeType("mpe","video/mpeg"));
_mimeTypes.Add(new structMimeType("mpeg","video/mpeg"));
_mimeTypes.Add(new structMimeType("mpg","video/mpeg"));
_mimeTypes.Add(new structMimeType("mpga","audio/mpeg"));
_mimeTypes.Add(new structMimeType("ms","application/x-troff-ms"));
_mimeTypes.Add(new structMimeType("msh","model/mesh"));
_mimeTypes.Add(new structMimeType("mxu","video/vnd.mpegurl"));
_mimeTypes.Add(new structMimeType("nc","application/x-netcdf"));
_mimeTypes.Add(new structMimeType("oda","application/oda"));
_mimeTypes.Add(new structMimeType("ogg","application/ogg"));
_mimeTypes.Add(new structMimeType("pbm","image/x-portable-bitmap"));
_mimeTypes.Add(new structMimeType("pct","image/pict"));
_mimeTypes.Add(new structMimeType("pdb","chemical/x-pdb"));
_mimeTypes.Add(new structMimeType("pdf","application/pdf"));
_mimeTypes.Add(new structMimeType("pgm","image/x-portable-graymap"));
_mimeTypes.Add(new structMimeType("pgn","application/x-chess-pgn"));
_mimeTypes.Add(new structMimeType("pic","image/pict"));
_mimeTypes.Add(new structMimeType("pict","image/pict"));
_mimeTypes.Add(new structMimeType("png","image/png"));
_mimeTypes.Add(new structMimeType("pnm","image/x-portable-anymap"));
_mimeTypes.Add(new structMimeType("pnt","image/x-macpaint"));
_mimeTypes.Add(new structMimeType("pntg","image/x-macpaint"));
_mimeTypes.Add(new structMimeType("potx","application/vnd.openxmlformats-officedocument.presentationml.template"));
_mimeTypes.Add(new structMimeType("ppm","image/x-portable-pixmap"));
_mimeTypes.Add(new structMimeType("ppsx","application/vnd.openxmlformats-officedocument.presentationml.slideshow"));
_mimeTypes.Add(new structMimeType("ppt","application/vnd.ms-powerpoint"));
_mimeTypes.Add(new structMimeType("pptx","application/vnd.openxmlformats-officedocument.presentationml.presentation"));
_mimeTypes.Add(new structMimeType("ps","application/postscript"));
_mimeTypes.Add(new structMimeType("qt","video/quicktime"));
_mimeTypes.Add(new structMimeType("qti","image/x-quicktime"));
_mimeTypes.Add(new structMimeType("qtif","image/x-quicktime"));
_mimeTypes.Add(new structMimeType("ra","audio/x-pn-realaudio"));
_mimeTypes.Add(new structMimeType("ram","audio/x-pn-realaudio"));
_mimeTypes.Add(new structMimeType("ras","image/x-cmu-raster"));
_mimeTypes.Add(new structMimeType("rdf","application/rdf+xml"));
_mimeTypes.Add(new structMimeType("rgb","image/x-rgb"));
_mimeTypes.Add(new structMimeType("rm","application/vnd.rn-realmedia"));
_mimeTypes.Add(new structMimeType("roff","application/x-troff"));
_mimeTypes.Add(new structMimeType("rtf","text/rtf"));
_mimeTypes.Add(new structMimeType("rtx","text/richtext"));
_mimeTypes.Add(new structMimeType("sgm","text/sgml"));
_mimeTypes.Add(new structMimeType("sgml","text/sgml"));
_mimeTypes.Add(new structMimeType("sh","application/x-sh"));
_mimeTypes.Add(new structMimeType("shar","application/x-shar"));
_mimeTypes.Add(new structMimeType("silo","model/mesh"));
_mimeTypes.Add(new structMimeType("sit","application/x-stuffit"));
_mimeTypes.Add(new structMimeType("skd","application/x-koan"));
_mimeTypes.Add(new structMimeType("skm","application/x-koan"));
_mimeTypes.Add(new structMimeType("skp","application/x-koan"));
_mimeTypes.Add(new structMimeType("skt","application/x-koan"));
_mimeTypes.Add(new structMimeType("sldx","application/vnd.openxmlformats-officedocument.presentationml.slide"));
_mimeTypes.Add(new structMimeType("smi","application/smil"));
_mimeTypes.Add(new structMimeType("smil","application/smil"));
_mimeTypes.Add(new structMimeType("snd","audio/basic"));
_mimeTypes.Add(new structMimeType("so","application/octet-stream"));
_mimeTypes.Add(new structMimeType("spl","application/x-futuresplash"));
_mimeTypes.Add(new structMimeType("src","application/x-wais-source"));
_mimeTypes.Add(new structMimeType("sv4cpio","application/x-sv4cpio"));
_mimeTypes.Add(new structMimeType("sv4crc","application/x-sv4crc"));
_mimeTypes.Add(new structMimeType("svg","image/svg+xml"));
_mimeTypes.Add(new structMimeType("swf","application/x-shockwave-flash"));
_mimeTypes.Add(new structMimeType("t","application/x-troff"));
_mimeTypes.Add(new structMimeType("tar","application/x-tar"));
_mimeTypes.Add(new structMimeType("tcl","application/x-tcl"));
_mimeTypes.Add(new structMimeType("tex","application/x-tex"));
_mimeTypes.Add(new structMimeType("texi","application/x-texinfo"));
_mimeTypes.Add(new structMimeType("texinfo","application/x-texinfo"));
_mimeTypes.Add(new structMimeType("tif","image/tiff"));
_mimeTypes.Add(new structMimeType("tiff","image/tiff"));
_mimeTypes.Add(new structMimeType("tr","application/x-troff"));
_mimeTypes.Add(new structMimeType("tsv","text/tab-separated-values"));
_mimeTypes.Add(new structMimeType("txt","text/plain"));
_mimeTypes.Add(new structMimeType("ustar","application/x-ustar"));
_mimeTypes.Add(new structMimeType("vcd","application/x-cdlink"));
_mimeTypes.Add(new structMimeType("vrml","model/vrml"));
_mimeTypes.Add(new structMimeType("vxml","application/voicexml+xml"));
_mimeTypes.Add(new structMimeType("wav","audio/x-wav"));
_mimeTypes.Add(new structMimeType("wbmp","image/vnd.wap.wbmp"));
_mimeTypes.Add(new structMimeType("wbxml","application/vnd.wap.wbxml"));
_mimeTypes.Add(new structMimeType("wml","text/vnd.wap.wml"));
_mimeTypes.Add(new structMimeType("wmlc","application/vnd.wap.wmlc"));
_mimeTypes.Add(new structMimeType("wmls","text/vnd.wap.wmlscript"));
_mimeTypes.Add(new structMimeType("wmlsc","application/vnd.wap.wmlscriptc"));
_mimeTypes.Add(new structMimeType("wrl","model/vrml"));
_mimeTypes.Add(new structMimeType("xbm","image/x-xbitmap"));
_mimeTypes.Add(new structMimeType("xht","application/xhtml+xml"));
_mimeTypes.Add(new structMimeType("xhtml","application/xhtml+xml"));
_mimeTypes.Add(new structMimeType("xlam","application/vnd.ms-excel.addin.macroEnabled.12"));
_mimeTypes.Add(new structMimeType("xlsb","application/vnd.ms-excel.sheet.binary.macroEnabled.12"));
_mimeTypes.Add(new structMimeType("xls","application/vnd.ms-excel"));
_mimeTypes.Add(new structMimeType("xlsx","application/vnd.openxmlformats-officedocument.spreadsheetml.sheet"));
_mimeTypes.Add(new structMimeType("xltx","application/vnd.openxmlformats-officedocument.spreadsheetml.template"));
// Comes before "xsl", which shares application/xml, so that type maps back to "xml". "xslt" has
// its own type.
_mimeTypes.Add(new structMimeType("xml","application/xml"));
_mimeTypes.Add(new structMimeType("xpm","image/x-xpixmap"));
_mimeTypes.Add(new structMimeType("xsl","application/xml"));
_mimeTypes.Add(new structMimeType("xslt","application/xslt+xml"));
_mimeTypes.Add(new structMimeType("xul","application/vnd.mozilla.xul+xml"));
_mimeTypes.Add(new structMimeType("xwd","image/x-xwindowdump"));
_mimeTypes.Add(new structMimeType("xyz","chemical/x-xyz"));
// A new row can go anywhere. Placing it ahead of another row with the same MIME type changes what
// the reverse lookup returns.
_mimeTypes.Add(new structMimeType("zip","application/zip"));
        }
        
    }
}
