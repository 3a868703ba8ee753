/*
 * Passes folder and file operations for one network through to a data repository, converting its
 * records to Folder and File objects. The constructor binds the repository to the network id and a
 * configured relative library path. Root folders for a set of projects come back sorted by name.
 * Uploads skip empty or nameless posted files. Project creation, renaming and view permission
 * checks are handed to the repository unchanged.
 */
using System.Collections.Generic;
using egTracker.Data.Library;

namespace obriLix.Business.Libraries
{
    using System.Linq;
    using System.Web;
    using System.IO;

    public class Library
    {
        #region Fields & Constructor

        private int _networkId;
        private Repository _repository;

        public Library(int networkId)
        {
            _networkId = networkId;
            // Every later call goes through this one repository, so the network and library path
            // stay fixed for the object's lifetime.
            _repository = new Repository(networkId, drabeZo.Helpers.Settings.LibraryPathRelative);
        }

        #endregion

        #region List of Folders Methods

        public List<Folder> GetFolders(List<int> projects)
        {
            var folders = _repository.GetRootFolders(projects).ConvertAll(Folder.Data2Folder);
            // Only root folders are sorted here. GetFolders(int) returns child folders in whatever
            // order the repository gives.
            return (from t in folders orderby t.Name select t).ToList();
        }

        #endregion

        #region Create Folder Methods

        public int CreateFolder(int parentFolderId, string name)
        {
            return _repository.CreateFolder(parentFolderId, name);
        }

        #endregion

        #region Upload File Methods

        public void UploadFiles(int folderId, List<HttpPostedFileBase> postedFiles)
        {
        
            // Null entries, zero-length files and files without a name are skipped without error,
            // so a form with unused file inputs uploads only the filled ones.
            foreach (var file in postedFiles.Where(f => f != null && f.ContentLength > 0 && !string.IsNullOrEmpty(f.FileName)))
            {
                string originalPath  = file.FileName;
                // Path.GetFileName drops any client-side directory, so "C:\docs\a.pdf" becomes
                // "a.pdf" and only the bare name reaches the repository.
                string uploadFileName = Path.GetFileName(originalPath);
                _repository.UploadFile(folderId, uploadFileName, file.InputStream);
            }
        }

        #endregion

        #region Generic Folder/File Methods

        public List<Folder> GetFolders(int folderId)
        {
            return _repository.GetFolders(folderId).ConvertAll(Folder.Data2Folder);
        }

        public List<File> GetFiles(int folderId)
        {
            return _repository.GetFiles(folderId).ConvertAll(File.Data2File);
        }

        public  bool LibraryViewPermission(List<string> LibraryProjectsNames, string RequestedRelativePath)
        {
            return _repository.LibraryViewPermission( LibraryProjectsNames,  RequestedRelativePath);
            
        }
        #endregion
        public void RenameLibraryProject(string OldProjectName, string NewProjectName)
        {
            _repository.RenameLibraryProject(OldProjectName,NewProjectName);
          }

        public void NewLibraryProject(string ProjectName)
        {
            _repository.NewLibraryProject(ProjectName);
        }
    }
}
