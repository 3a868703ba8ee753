/*
 * Drives the document library for network 7 through its business classes, against the test
 * database and the library directory. Projects get root folders, folders nest, uploads are listed
 * and read back, a project rename keeps files reachable, and view permission is checked on
 * relative paths. xUnit builds the class anew for each test, so every test gets a fresh Library
 * and runs the reset first.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using obriLix.Business.Libraries;
using egTracker.Data;
using Xunit;
using File = obriLix.Business.Libraries.File;

namespace obriLix.Tests
{
    [Collection("Database")]
    public class LibraryTests
    {
        private const int NetworkId = 7;
        private readonly Library _library = new Library(NetworkId);

        public LibraryTests()
        {
            TestDatabase.Reset();
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        }

        /// <summary>
        /// Stands for the upload that ASP.NET hands to a controller.
        /// </summary>
        private class PostedFile : HttpPostedFileBase
        {
            private readonly string _fileName;
            private readonly byte[] _contents;

            public PostedFile(string fileName, byte[] contents)
            {
                _fileName = fileName;
                _contents = contents;
            }

            public override string FileName { get { return _fileName; } }
            public override int ContentLength { get { return _contents.Length; } }
            /// <summary>
            /// Each call returns a new stream at position 0, so the contents can be read whenever
            /// the property is asked for.
            /// </summary>
            public override Stream InputStream { get { return new MemoryStream(_contents); } }
        }

        private int StartProject(string name)
        {
            // The project row goes in first, so a project of this name exists in network 7 when
            // its library project is set up.
            int projectId = Database.Insert("INSERT INTO projects (network_id, name) VALUES (@p0, @p1)", NetworkId, name);
            _library.NewLibraryProject(name);
            return projectId;
        }

        [Fact]
        public void Folders_are_created_under_their_project_and_listed_with_their_parents()
        {
            int beta = StartProject("Beta");
            int alpha = StartProject("Alpha");

            var roots = _library.GetFolders(new List<int> { beta, alpha });
            // Roots come back sorted by name, so Alpha is first although Beta was started first.
            Assert.Equal(new[] { "Alpha", "Beta" }, roots.Select(f => f.Name));
            Assert.Null(roots[0].ParentFolderId);

            int specs = _library.CreateFolder(roots[0].FolderId, "Specs");
            int drafts = _library.CreateFolder(specs, "Drafts");
            _library.CreateFolder(roots[0].FolderId, "Minutes");

            // Child folders keep their creation order, so Specs comes before Minutes.
            Assert.Equal(new[] { "Specs", "Minutes" }, _library.GetFolders(roots[0].FolderId).Select(f => f.Name));
            var folder = new Folder(drafts);
            Assert.Equal(specs, folder.ParentFolderId);
            Assert.Equal(alpha, folder.ProjectId);
            Assert.Equal(new[] { "Alpha", "Specs", "Drafts" }, Folder.GetFolderAndParentFolders(drafts).Select(f => f.Name));
            // The folder tree is mirrored on disk under the library root, then the network id,
            // then each folder name in turn.
            Assert.True(Directory.Exists(Path.Combine(TestDatabase.LibraryRoot, NetworkId.ToString(), "Alpha", "Specs", "Drafts")));
        }

        [Fact]
        public void Uploaded_files_are_listed_and_read_back_also_after_the_project_is_renamed()
        {
            int alpha = StartProject("Alpha");
            int root = _library.GetFolders(new List<int> { alpha })[0].FolderId;
            int specs = _library.CreateFolder(root, "Specs");
            // 1536 bytes is 1536 / 1024 = 1.5 kB, which is the length text checked below.
            byte[] pdf = Enumerable.Range(0, 1536).Select(i => (byte)i).ToArray();

            _library.UploadFiles(specs, new List<HttpPostedFileBase>
            {
                new PostedFile(@"C:\docs\a.pdf", pdf),
                null,
                new PostedFile("empty.txt", new byte[0]),
                new PostedFile("notes.txt", Encoding.ASCII.GetBytes("first"))
            });

            var files = _library.GetFiles(specs);
            // The path part of the first name is dropped, and the null entry and the zero-length
            // file are not listed.
            Assert.Equal(new[] { "a.pdf", "notes.txt" }, files.Select(f => f.Name));
            var file = new File(files[0].FileId);
            Assert.Equal("a.pdf", file.Name);
            Assert.Equal(".pdf", file.Extension);
            Assert.Equal("pdficon_small.gif", file.IconName);
            Assert.Equal("1.5 kB", file.LengthString);
            Assert.Equal(pdf, file.GetFileContents());

            // The folder record takes the new name, and the file's contents can still be read
            // after the move.
            _library.RenameLibraryProject("Alpha", "Alpha 2");
            Assert.Equal("Alpha 2", new Folder(root).Name);
            Assert.Equal(pdf, new File(files[0].FileId).GetFileContents());

            // A name already in the folder is replaced, under the same id.
            _library.UploadFiles(specs, new List<HttpPostedFileBase> { new PostedFile("notes.txt", Encoding.ASCII.GetBytes("second")) });
            Assert.Equal(2, _library.GetFiles(specs).Count);
            // files[1] is notes.txt from the first listing, and that same id now reads the second
            // upload's text.
            Assert.Equal("second", Encoding.ASCII.GetString(new File(files[1].FileId).GetFileContents()));
        }

        [Fact]
        public void Viewing_is_allowed_only_inside_the_named_projects_directories()
        {
            var allowed = new List<string> { "Alpha" };

            Assert.True(_library.LibraryViewPermission(allowed, "Alpha/Specs/a.pdf"));
            Assert.False(_library.LibraryViewPermission(allowed, "Beta/b.pdf"));
            Assert.False(_library.LibraryViewPermission(allowed, "Alpha/../Beta/b.pdf"));
            // A directory whose name merely begins with "Alpha" is still outside Alpha.
            Assert.False(_library.LibraryViewPermission(allowed, "AlphaBeta/b.pdf"));
        }
    }
}
