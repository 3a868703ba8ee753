/*
 * Builds a ZIP-based package file through System.IO.Packaging. Create opens a new package on disk,
 * AddFile copies files into it as parts, and SaveAndClose writes and releases it. The package
 * field carries state between these calls, so Create must run before any AddFile and SaveAndClose
 * must run last. Part name clashes are resolved by numbering.
 */
using System;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Security.Cryptography;

namespace obriLix.bravaNix
{
    public class egZip
    {
        Package package;
        public egZip()
        {

        }

        public void Create(string newFilePath)
        {
            package = Package.Open(newFilePath, FileMode.Create);
        }

        public void SaveAndClose()
        {
            package.Close();
        }

        public void AddFile(string filePath)
        {
            AddFile(filePath, null);
        }

        public void AddFile(string filePath, string zipDirectory)
        {
            AddFile(filePath, null, zipDirectory);
        }


        
        /// <summary>
        /// fileName overrides the name stored in the archive, and zipDirectory, given without
        /// leading or trailing slashes, becomes its folder. For example, a file "c:\x\r.txt" added
        /// with no name and directory "docs" becomes part "/docs/r.txt".
        /// </summary>
        public void AddFile(string filePath, string fileName, string zipDirectory)
        {
            FileInfo fileInfo = new FileInfo(filePath);
            if (string.IsNullOrEmpty(fileName))
            {
                fileName = Path.GetFileName(filePath);
            }

            string partName = "";
            if (!string.IsNullOrEmpty(zipDirectory))
            {
                partName = "/" + zipDirectory + "/" + fileName;
            }
            else
            {
                partName = "/" + fileName;

            }
            // CreatePartUri escapes the path into a part URI and throws for names that are not
            // valid part names.
            Uri uri = PackUriHelper.CreatePartUri(new Uri(partName, UriKind.Relative));


            int r = 0;
            // A name already in the package, in any letter case, gets a counter before its
            // extension: "a.txt", then "a_1.txt", then "a_2.txt". Each attempt starts again from
            // the original part name, so suffixes do not stack.
            while (package.PartExists(uri))
            {
                r++;
                string temp = partName;
                var ext = Path.GetExtension(fileName);
                if (!string.IsNullOrEmpty(ext))
                {
                    temp = temp.Substring(0, temp.Length - ext.Length) + string.Format("_{0}{1}", r, ext);
                }
                else
                {
                    temp += string.Format("_{0}", r);
                }
                uri = PackUriHelper.CreatePartUri(new Uri(temp, UriKind.Relative));
            }




            // Every part gets an empty content type and normal compression.
            PackagePart packagePart = package.CreatePart(uri, "", CompressionOption.Normal);

            using (FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            using (Stream partStream = packagePart.GetStream())
            {
                CopyStream(fileStream, partStream);
            }
        }

        private static void CopyStream(Stream source, Stream target)
        {
            // Copies in 4096-byte chunks until Read returns 0, so a file of any size streams
            // through without being loaded whole.
            const int bufSize = 0x1000;
            byte[] buf = new byte[bufSize];
            int bytesRead = 0;
            while ((bytesRead = source.Read(buf, 0, bufSize)) > 0)
            {
                target.Write(buf, 0, bytesRead);
            }
        }
    }
}
