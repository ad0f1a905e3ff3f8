using System;
using System.Runtime.InteropServices;
using XSharp;
using XSharp.RT;
using static XSharp.RT.Functions;
using VOWin32APILibrary;
using VOWin32APILibrary.Internal;
using Usual = XSharp.__Usual;
using Symbol = XSharp.__Symbol;

namespace Classmate
{
	public class cResourceID
	{
		#region Public Properties

		/// <summary>
		/// Accessor method to return the address of the resource.
		/// </summary>
		public virtual unsafe void* Address { get { return (this.pValue == null) ? (void*)this.nValue : (void*)this.pValue ; } }

		/// <summary>
		/// Accessor method to return the instance containing this resource.
		/// </summary>
		public virtual unsafe void* HInstance { get { return this.hInst; } }
		
		/// <summary>
		/// Accessor method to return the Resource ID number;
		/// </summary>
		public virtual int ID { get { return (int)this.nValue; } }

		#endregion
		
		/// <summary>
		/// Pointer to a resource string.
		/// </summary>
		protected unsafe void*		pValue;

		/// <summary>
		/// Resource ID number.
		/// </summary>
		protected uint				nValue;

		/// <summary>
		/// Resource module instance handle.
		/// </summary>
		protected unsafe void*	 	hInst;

		#region Constructors and Destructor

		/// <summary>
		/// Constructor for cResourceID.
		/// </summary>
		/// <param name="args"></param>
		/// args[0] -> Resource ID number or resource name string.
		/// args[1] -> Resource module instance handle
		[XSharp.Internal.ClipperCallingConvention(new string[] { "xID", "hInstance" })]
		public unsafe cResourceID(params Usual[] args)
		{
			int nArgs = args != null ? args.Length : 0;
			Usual oID = nArgs >= 1 ? args[0] : Usual._NIL;
			Usual oInst = nArgs >= 2 ? args[1] : Usual._NIL;

			if ( IsString( oID ) )
			{
				// The explicit terminator makes the allocated copy usable as a C string by Win32
				// calls.
				this.pValue = (void*)StringAlloc( (String)(oID + "\0"));
			}
			else if ( IsNumeric( oID ) )
			{
				// Numbers and pointers both land in nValue; any other argument type leaves both
				// fields zero.
				this.nValue = (uint)oID;
			}
			else if ( IsSymbol( oID ) )
			{
				oID = Symbol2String( (Symbol)oID );
				this.pValue = (void*)StringAlloc( (String)(oID + "\0"));
			}
			else if ( IsPtr( oID ) )
			{
				this.nValue = (uint)oID;
			}

			if ( IsPtr( oInst ) )
			{
				this.hInst = (void*)oInst;
			}
			else
			{
				// Without an explicit module handle, resources are looked up in the module that
				// defines the Gui functions.
				this.hInst = (void*)Marshal.GetHINSTANCE( typeof( Classmate_Gui.Functions ).Module );
			}
		}
		
		/// <summary>
		/// Destructor for cResourceID.
		/// </summary>
		~cResourceID()
		{
			this.Destroy();
		}

		#endregion
		
		/// <summary>
		/// Method to deallocate resources.
		/// </summary>
		public virtual unsafe bool Destroy() 
		{
			if (this.pValue != null)
			{
				// Only string IDs own memory here; numeric IDs have nothing to free.
				XSharp.RT.Functions.MemFree( (IntPtr)this.pValue );
			}
			this.pValue = null;
			this.nValue = 0;
			// Clearing all fields makes repeated calls harmless.
			this.hInst = null;
			return true;
		}
	} // cResourceID
} // Classmate
