/*
 * Read-only finder that serves TextAssets from Resources as in-memory streams. It joins basePath
 * and the path and drops the extension to get the resource name.
 */
using System.IO;
using UnityEngine;

namespace Telsatix.GameLibrary.StreamFinders
{
	public class TextAssetStreamFinder : IStreamFinder
	{
		#region Constructors
		public TextAssetStreamFinder(string basePath = "")
		{
			this.basePath = basePath;
		}
		#endregion
		
		#region IStreamFinder
		public bool isReadOnly
		{
			get
			{
				return true;
			}
		}
		
		public Stream FindStream(string path, StreamAccess access)
		{
			// Write throws rather than returning null, so a chain holding this finder stops at it.
			if (access == StreamAccess.Write)
			{
				throw new System.NotSupportedException();
			}
			
			string filePath = Path.Combine(this.basePath, path);
			// E.g. basePath "Data" and path "level1.txt" load resource level1 in folder Data.
			string assetPath = ToAssetPath(filePath);
			
			TextAsset asset = (TextAsset)Resources.Load(assetPath, typeof(TextAsset));
			// The bool cast is false for a null or destroyed asset.
			if ((bool)asset)
			{
				return new MemoryStream(asset.bytes);
			}
			
			return null;
		}
		
		#endregion
		
		
		#region Helper methods
		
		private string ToAssetPath(string path)
		{
			// Rebuilds the path from its folder and file name without the extension, as resource
			// names have none.
			return Path.Combine(Path.GetDirectoryName(path), Path.GetFileNameWithoutExtension(path));
		}
		#endregion
		
		#region Field && Property
		
		public string basePath { get; private set; }
		#endregion
	}
}
