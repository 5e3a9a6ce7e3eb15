/*
 * Maps relative paths onto files under basePath. Read opens an existing file, Write creates its
 * folders and the file, and a read-only finder answers Write with null.
 */
using System.IO;

namespace Telsatix.GameLibrary.StreamFinders
{
	public class FileStreamFinder : IStreamFinder
	{
		#region Constructors
		public FileStreamFinder(string basePath, bool _isReadOnly = false)
		{
			Contract.AssertArgumentNotNull(basePath, "basePath");
			
			this._isReadOnly = _isReadOnly;
			this.basePath = basePath;
		}
		#endregion
		
		#region IStreamFinder
		public bool isReadOnly
		{
			get
			{
				return this._isReadOnly;
			}
		}
		
		public Stream FindStream(string path, StreamAccess access)
		{
			// A rooted path makes Path.Combine ignore basePath.
			string filePath = Path.Combine(this.basePath, path);
			
			switch (access)
			{
			case StreamAccess.Read:
				{
					if (File.Exists(filePath))
					{
						return File.OpenRead(filePath);
					}
					break;
				}
			case StreamAccess.Write:
				{
					if (this.isReadOnly)
					{
						return null;
					}
					
					Directory.CreateDirectory(Path.GetDirectoryName(filePath));
					// File.Create truncates a file that already exists.
					return File.Create(filePath);
				}
			}
			
			// A missing file on Read, or any other access value, ends here.
			return null;
		}
		#endregion
		
		#region Field && Property
		private bool _isReadOnly;
		
		public string basePath { get; private set; }
		#endregion
	}
}
