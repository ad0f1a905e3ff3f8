using System.Runtime.InteropServices;

namespace Classmate
{
	/// <summary>
	/// The COM task allocator interface IMalloc (as SHGetMalloc hands it out); the methods are in
	/// vtable order after IUnknown.
	/// </summary>
	[ComImport, Guid("00000002-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public unsafe interface xIMalloc
	{
		[PreserveSig]
		void* Alloc(IntPtr cb);

		[PreserveSig]
		void* Realloc(void* pv, IntPtr cb);

		[PreserveSig]
		void Free(void* pv);

		[PreserveSig]
		IntPtr GetSize(void* pv);

		[PreserveSig]
		int DidAlloc(void* pv);

		[PreserveSig]
		void HeapMinimize();
	}
}
