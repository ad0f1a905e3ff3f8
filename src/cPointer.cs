using System;
using XSharp;
using XSharp.RT;
using static XSharp.RT.Functions;
using VOWin32APILibrary;
using VOWin32APILibrary.Internal;
using VO;
using Usual = XSharp.__Usual;

namespace Classmate
{
	public class cPointer
	{
		#region Public Properties
		public virtual unsafe cPoint Position
		{
			get
			{
				_winPOINT oWP;
				VOWin32APILibrary.Functions.GetCursorPos( &oWP );
				return new cPoint( oWP.x, oWP.y );
			}
			set
			{
				VOWin32APILibrary.Functions.SetCursorPos( value.X, value.Y );
			}
		}
		#endregion
		
		/// <summary>
		/// Pointer to a pointer object.
		/// </summary>
		protected unsafe void*				hPointer;

		#region Constructors and Destructor

		/// <summary>
		/// Constructor for cPointer.
		/// </summary>
		/// <param name="args"></param>
		/// args[0] -> Handle, Resource ID number, or resource name string.
		[XSharp.Internal.ClipperCallingConvention(new string[] { "xResourceID" })]
		public unsafe cPointer(params Usual[] args)
		{
			int nArgs = args != null ? args.Length : 0;
			Usual oRsrcID = nArgs >= 1 ? args[0] : Usual._NIL;
			cResourceID oRID;
			if ( IsObject( oRsrcID ) )
			{
				oRID = (cResourceID)Usual.ToObject( oRsrcID );
			}
			else if ( IsPtr( oRsrcID ) )
			{
				// A raw handle is passed as the ID with a zero module handle rather than the
				// default module.
				oRID = new cResourceID( oRsrcID, (Usual)IntPtr.Zero );
			}
			else
			{
				oRID = new cResourceID( oRsrcID );
			}
			// LoadCursor takes either a string pointer or a number in the name slot, so Address
			// supplies whichever form the resource ID holds.
			this.hPointer = VOWin32APILibrary.Functions.LoadCursor( oRID.HInstance, new __Psz( (IntPtr)oRID.Address ) );
		}
		
		/// <summary>
		/// Destructor for cPointer.
		/// </summary>
		~cPointer()
		{
			this.Destroy();
		}

		#endregion
		
		public virtual unsafe bool Confine( cBoundingBox oBB )
		{
			if ( oBB == null )
			{
				// A null rectangle lifts any confinement, letting the pointer move over the whole
				// screen.
				return VOWin32APILibrary.Functions.ClipCursor( null );
			}
			_winRECT oR;
			oBB.SetRect( &oR );
			// The pointer is moved to the box origin before the clip is applied, so it starts
			// inside the new area.
			this.Position = oBB.Origin;
			return VOWin32APILibrary.Functions.ClipCursor( &oR );
		}
		/// <summary>
		/// Method to deallocate pointer resources.
		/// </summary>
		public virtual unsafe bool Destroy() 
		{
			// The handle is zeroed after release, so a second call or the finalizer after an
			// explicit call never frees it twice.
			if (this.hPointer != null)
			{
				VOWin32APILibrary.Functions.DeleteObject( this.hPointer );
			}
			this.hPointer = null;
			return true;
		}

		/// <summary>
		/// Accessor method to return the private cursor to external users.
		/// </summary>
		public virtual unsafe void* Handle()
		{
			return this.hPointer;
		}

		/// <summary>
		/// Method to hide the cursor.
		/// </summary>
		public virtual int Hide()
		{
			// ShowCursor keeps a display counter; the pointer is hidden while the returned count
			// is below zero, so every Hide needs a matching Show.
			return VOWin32APILibrary.Functions.ShowCursor( false );
		}
		
		/// <summary>
		/// Method to change the current cursor to this cursor.
		/// </summary>
		public virtual unsafe bool SetCursor()
		{
			VOWin32APILibrary.Functions.SetCursor( this.hPointer );
			return true;
		}

		/// <summary>
		/// Method to display the cursor.
		/// </summary>
		public virtual unsafe int Show()
		{
			// The pointer is made current before the counter is raised, so it appears with this
			// shape.
			VOWin32APILibrary.Functions.SetCursor( this.hPointer );
			return VOWin32APILibrary.Functions.ShowCursor( true );
		}
	} // cPointer
} // Classmate
