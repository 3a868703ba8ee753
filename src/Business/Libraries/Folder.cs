/*
 * Wraps one folder record from the library repository and exposes its ids and name as read-only
 * properties. A folder is either loaded by id or built by Data2Folder from a record already
 * fetched. GetFolderAndParentFolders uses Data2Folder to turn a list of records into folders
 * without a further lookup for each item.
 */
using System.Collections.Generic;
using System.Web;

namespace obriLix.Business.Libraries
{
    public class Folder
    {
        private egTracker.Data.Library.Repository.LFolder _data;

        /// <summary>
        /// Loads the record right away with a new repository, so each construction by id costs one
        /// repository call.
        /// </summary>
        public Folder(int id)
        {
            egTracker.Data.Library.Repository repository = new egTracker.Data.Library.Repository();
            _data = repository.GetFolder(id);
        }

        private Folder(egTracker.Data.Library.Repository.LFolder data)
        {
            _data = data;
        }

        public int? ParentFolderId
        {
            get
            {
                return _data.ParentFolderId;
            }
        }

        public int FolderId
        {
            get
            {
                return _data.FolderId;
            }
        }

        public int ProjectId
        {
            get
            {
                return _data.ProjectId;
            }
        }

        public string Name
        {
            get
            {
                return _data.Name;
            }
        }

        /// <summary>
        /// Every folder reports the same closed-folder icon, whatever its record holds.
        /// </summary>
        public string IconName
        {
            get
            {
               return "Folder_Closed.png";
            }
        }

        /// <summary>
        /// Public route to the private constructor, shaped to be passed to List.ConvertAll.
        /// </summary>
        public static Folder Data2Folder(egTracker.Data.Library.Repository.LFolder data)
        {
            return new Folder(data);
        }

        public static List<Folder> GetFolderAndParentFolders(int id)
        {
            egTracker.Data.Library.Repository repository = new egTracker.Data.Library.Repository();
            return repository.GetFolderAndParentFolders(id).ConvertAll(Data2Folder);
        }



    }
}
