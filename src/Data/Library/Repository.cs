using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

namespace egTracker.Data.Library
{
    /// <summary>
    /// A network's document library: folders and files are recorded in the database, and their
    /// contents lie on disk under the network's root, &lt;library path&gt;/&lt;networkId&gt;/. A
    /// project's library is its root folder, named as the project, with the directory of that
    /// name; each folder's directory lies under its parent's.
    /// </summary>
    public class Repository
    {
        public class LFolder
        {
            public int FolderId;
            public int ProjectId;
            public int? ParentFolderId;
            public string Name;
        }

        public class LFile
        {
            public int FileId;
            public int NetworkId;
            public int ProjectId;
            public string Name;
            public string Extension;
            public long Length;
        }

        private const string SelectFolders = "SELECT id, project_id, parent_folder_id, name FROM library_folders ";
        private const string SelectFiles = "SELECT id, network_id, project_id, name, extension, length FROM library_files ";

        private readonly int _networkId;
        private readonly string _networkRoot;

        /// <summary>
        /// Reads records by id only; it knows no network and no directory.
        /// </summary>
        public Repository()
        {
        }

        /// <summary>
        /// A leading "~/" in the library path stands for the application's base directory.
        /// </summary>
        public Repository(int networkId, string libraryPathRelative)
        {
            _networkId = networkId;
            string libraryPath = libraryPathRelative.StartsWith("~/")
                ? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, libraryPathRelative.Substring(2))
                : libraryPathRelative;
            _networkRoot = Path.Combine(libraryPath, networkId.ToString());
        }

        /// <summary>
        /// Adds the root folder and the directory of the network's project of that name. Throws
        /// when the network has no such project.
        /// </summary>
        public void NewLibraryProject(string projectName)
        {
            int projectId = Database.Query("SELECT id FROM projects WHERE network_id = @p0 AND name = @p1", r => Convert.ToInt32(r[0]), _networkId, projectName).Single();
            Database.Execute("INSERT INTO library_folders (network_id, project_id, name) VALUES (@p0, @p1, @p2)", _networkId, projectId, projectName);
            Directory.CreateDirectory(Path.Combine(_networkRoot, projectName));
        }

        public void RenameLibraryProject(string oldProjectName, string newProjectName)
        {
            Database.Execute("UPDATE library_folders SET name = @p2 WHERE network_id = @p0 AND parent_folder_id IS NULL AND name = @p1", _networkId, oldProjectName, newProjectName);
            Directory.Move(Path.Combine(_networkRoot, oldProjectName), Path.Combine(_networkRoot, newProjectName));
        }

        public List<LFolder> GetRootFolders(List<int> projectIds)
        {
            var values = new List<object> { _networkId };
            return Database.Query(SelectFolders + "WHERE network_id = @p0 AND parent_folder_id IS NULL AND project_id IN (" + Database.InList(projectIds, values) + ")", ReadFolder, values.ToArray());
        }

        /// <summary>
        /// Null when there is no such folder.
        /// </summary>
        public LFolder GetFolder(int folderId)
        {
            return Database.Query(SelectFolders + "WHERE id = @p0", ReadFolder, folderId).FirstOrDefault();
        }

        /// <summary>
        /// The folder's child folders, in the order they were created.
        /// </summary>
        public List<LFolder> GetFolders(int folderId)
        {
            return Database.Query(SelectFolders + "WHERE parent_folder_id = @p0 ORDER BY id", ReadFolder, folderId);
        }

        /// <summary>
        /// The root folder first, down to the folder itself.
        /// </summary>
        public List<LFolder> GetFolderAndParentFolders(int folderId)
        {
            var folders = new List<LFolder>();
            int? id = folderId;
            while (id.HasValue)
            {
                LFolder folder = GetFolder(id.Value);
                folders.Insert(0, folder);
                id = folder.ParentFolderId;
            }
            return folders;
        }

        /// <summary>
        /// Adds a folder of the parent's project, with its directory, and returns its id.
        /// </summary>
        public int CreateFolder(int parentFolderId, string name)
        {
            LFolder parent = GetFolder(parentFolderId);
            int id = Database.Insert("INSERT INTO library_folders (network_id, project_id, parent_folder_id, name) VALUES (@p0, @p1, @p2, @p3)",
                _networkId, parent.ProjectId, parentFolderId, name);
            Directory.CreateDirectory(FolderPath(id));
            return id;
        }

        /// <summary>
        /// Writes the stream into the folder's directory and records the file. A name already in
        /// the folder is replaced and keeps its id.
        /// </summary>
        public void UploadFile(int folderId, string fileName, Stream inputStream)
        {
            string path = Path.Combine(FolderPath(folderId), fileName);
            using (var file = System.IO.File.Create(path))
            {
                inputStream.CopyTo(file);
            }
            Database.Execute("INSERT INTO library_files (network_id, project_id, folder_id, name, extension, length) SELECT network_id, project_id, id, @p1, @p2, @p3 FROM library_folders WHERE id = @p0 "
                + "ON CONFLICT (folder_id, name) DO UPDATE SET extension = excluded.extension, length = excluded.length",
                folderId, fileName, Path.GetExtension(fileName), new FileInfo(path).Length);
        }

        public List<LFile> GetFiles(int folderId)
        {
            return Database.Query(SelectFiles + "WHERE folder_id = @p0 ORDER BY id", ReadFile, folderId);
        }

        /// <summary>
        /// Null when there is no such file.
        /// </summary>
        public LFile GetFile(int fileId)
        {
            return Database.Query(SelectFiles + "WHERE id = @p0", ReadFile, fileId).FirstOrDefault();
        }

        public byte[] GetFileContents(int fileId)
        {
            var file = Database.Query("SELECT folder_id, name FROM library_files WHERE id = @p0", r => new { FolderId = Convert.ToInt32(r[0]), Name = (string)r[1] }, fileId).Single();
            return System.IO.File.ReadAllBytes(Path.Combine(FolderPath(file.FolderId), file.Name));
        }

        /// <summary>
        /// True only when the path, resolved under the network's root, lies in the directory of one
        /// of the named projects, so "Alpha/../Beta/b.pdf" is not inside Alpha.
        /// </summary>
        public bool LibraryViewPermission(List<string> libraryProjectsNames, string requestedRelativePath)
        {
            string requested = Path.GetFullPath(Path.Combine(_networkRoot, requestedRelativePath));
            return libraryProjectsNames.Any(name =>
            {
                string projectPath = Path.GetFullPath(Path.Combine(_networkRoot, name));
                return requested == projectPath || requested.StartsWith(projectPath + Path.DirectorySeparatorChar, StringComparison.Ordinal);
            });
        }

        private string FolderPath(int folderId)
        {
            return Path.Combine(new[] { _networkRoot }.Concat(GetFolderAndParentFolders(folderId).Select(f => f.Name)).ToArray());
        }

        private static LFolder ReadFolder(IDataRecord r)
        {
            return new LFolder
            {
                FolderId = Convert.ToInt32(r[0]),
                ProjectId = Convert.ToInt32(r[1]),
                ParentFolderId = r.IsDBNull(2) ? (int?)null : Convert.ToInt32(r[2]),
                Name = (string)r[3]
            };
        }

        private static LFile ReadFile(IDataRecord r)
        {
            return new LFile
            {
                FileId = Convert.ToInt32(r[0]),
                NetworkId = Convert.ToInt32(r[1]),
                ProjectId = Convert.ToInt32(r[2]),
                Name = (string)r[3],
                Extension = (string)r[4],
                Length = Convert.ToInt64(r[5])
            };
        }
    }
}
