/*
 * Holds the name and path of a completed file upload; the parameterless constructor leaves both
 * null until they are set.
 */
namespace obriLix.bravaNix.egFileUpload
{
    public class FileUploadCompletedEventArgs
    {
        public string FileName { get; set; }
        public string FilePath { get; set; }

        public FileUploadCompletedEventArgs() { }

        public FileUploadCompletedEventArgs(string fileName, string filePath)
        {
            FileName = fileName;
            FilePath = filePath;
        }
    }
}
