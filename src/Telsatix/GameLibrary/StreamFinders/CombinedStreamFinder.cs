/*
 * Chains stream finders and returns the first non-null stream, asking them in the order they were
 * added; with no finders or no match it returns null. A chain marked read-only accepts only
 * read-only finders.
 */
using System.IO;
using System.Collections.Generic;

namespace Telsatix.GameLibrary.StreamFinders
{
	public class CombinedStreamFinder : IStreamFinder
	{
		#region Constructors
		public CombinedStreamFinder(bool isReadOnly)
		{
			this._isReadOnly = isReadOnly;
			this.finderList = new List<IStreamFinder>();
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
			// An exception from a finder, such as TextAssetStreamFinder on Write, ends the search
			// instead of moving on to the next finder.
			foreach (IStreamFinder finder in this.finderList)
			{
				Stream stream = finder.FindStream(path, access);
				if (stream != null)
				{
					return stream;
				}
			}
			
			return null;
		}
		#endregion
		
		#region Interface
		public void AddFinder(IStreamFinder finder)
		{
			if (this._isReadOnly && !finder.isReadOnly)
			{
				throw new System.InvalidOperationException();
			}
			
			this.finderList.Add(finder);
		}
		#endregion
		
		#region Field && Property
		private bool _isReadOnly;
		private List<IStreamFinder> finderList;
		#endregion
	}
}
