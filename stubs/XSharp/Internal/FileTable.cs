// Stand-in for the X# runtime's low-level file handles (FOpen/FRead/FWrite/FSeek/FClose): a
// table of FileStreams; a handle is the IntPtr of a small id (1, 2, ...), F_ERROR is -1.
using System;
using System.Collections.Generic;
using System.IO;

namespace XSharp.Internal
{
	/// <summary>
	/// The open files of XSharp.Core.Functions.FOpen2, shared with the RT file functions.
	/// </summary>
	internal static class FileTable
	{
		private static readonly object oLock = new object();
		private static readonly Dictionary<long, FileStream> aFiles = new Dictionary<long, FileStream>();
		private static long nNextId = 1;

		/// <summary>Registers an open stream and returns its handle.</summary>
		internal static IntPtr Add(FileStream oStream)
		{
			lock (oLock)
			{
				long nId = nNextId++;
				aFiles.Add(nId, oStream);
				return new IntPtr(nId);
			}
		}

		/// <summary>The stream of a handle, or null.</summary>
		internal static FileStream Get(IntPtr h)
		{
			lock (oLock)
			{
				return aFiles.TryGetValue((long)h, out FileStream oStream) ? oStream : null;
			}
		}

		/// <summary>Forgets a handle and returns its stream, or null.</summary>
		internal static FileStream Remove(IntPtr h)
		{
			lock (oLock)
			{
				if (aFiles.Remove((long)h, out FileStream oStream))
					return oStream;
				return null;
			}
		}
	}
}
