/*
 * Wraps one library file record from the Repository and exposes its metadata, an icon name chosen
 * by extension and a readable size. Instances come either from the id constructor, which fetches
 * the record, or from Data2File, which wraps a record already loaded. File contents are read
 * separately, through a repository built from the record's network id and the library path
 * setting.
 */
using System;
using System.Collections.Generic;
using System.IO;
using obriLix.bravaNix;
using egTracker.Data.Library;

namespace obriLix.Business.Libraries
{
	public class File
	{
		/// <summary>
		/// Set once at construction; every property reads from it.
		/// </summary>
		private readonly Repository.LFile _data;

		#region Constructors
		/// <summary>
		/// Creates its own Repository for each lookup.
		/// </summary>
		public File(int id)
		{
			Repository repository = new Repository();
			_data = repository.GetFile(id);
		}
		#endregion Constructors

		private File(Repository.LFile data)
		{
			this._data = data;
		}


		#region Properties
		public int FileId { get { return _data.FileId; } }
		public int ProjectId { get { return _data.ProjectId; } }

		/// <summary>
		/// The file name ie. contract.doc
		/// </summary>
		public string Name { get { return _data.Name; } }
		public string Extension { get { return _data.Extension; } }
		public string IconName { get { return FileExtenstion2IconName(this.Extension); } }
		/// <summary>
		/// Lowercases and removes every dot, so ".PDF" becomes "pdf" and maps to pdficon_small.gif;
		/// unlisted extensions get Document_Blank.png, and a null extension throws
		/// NullReferenceException.
		/// </summary>
		public static string FileExtenstion2IconName(string fileExtension)
		{
			string iconFilename = "Document_Blank.png";
			string ext = fileExtension.ToLower().Replace(".", "");
			Dictionary<string, string> lookup = new Dictionary<string, string>();
			lookup.Add("doc", "x-office-document.png");
			lookup.Add("docx", "x-office-document.png");
			lookup.Add("xls", "x-office-spreadsheet.png");
			lookup.Add("xlsx", "x-office-spreadsheet.png");
			lookup.Add("pdf", "pdficon_small.gif");
			lookup.Add("txt", "text-x-generic.png");
			lookup.Add("zip", "package-x-generic.png");
			if (lookup.ContainsKey(ext))
			{
				iconFilename = lookup[ext];
			}
			return iconFilename;
		}

		public string LengthString { get { return meldaNix.BytesToString(_data.Length); } }
		#endregion Properties

		#region methods
		/// <summary>
		/// Reads from storage on every call; nothing is cached.
		/// </summary>
		public byte[] GetFileContents()
		{
			Repository repository = new Repository(this.NetworkId, drabeZo.Helpers.Settings.LibraryPathRelative);
			return repository.GetFileContents(this.FileId);
		}
		#endregion methods

		#region Properties

		private int NetworkId { get { return _data.NetworkId; } }
		#endregion Properties

		/// <summary>
		/// Wraps a record without a second repository lookup.
		/// </summary>
		public static File Data2File(Repository.LFile data)
		{
			return new File(data);
		}
	}
}
