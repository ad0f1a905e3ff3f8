/*
 * Holds one menu entry: type and state flags, command ID, caption and description text, bitmaps,
 * an invoke target, a command symbol and a child menu, with a GCHandle field beside several object
 * fields.
 */
using System;
using System.Runtime.InteropServices;
using XSharp;
using XSharp.RT;
using VOWin32APILibrary;
using VOWin32APILibrary.Internal;
using Symbol = XSharp.__Symbol;

namespace Classmate
{
	public class cMenuItem
	{
	public uint					Type;

	public uint					State;

	public uint 				MenuID;
	
	public string				Caption;

	public string				Description;

	public cBitmap				Bitmap;
	public GCHandle	 			BitmapGCh;

	public cBitmap				CheckedBmp;
	public GCHandle	 			CheckedBmpGCh;

	public cBitmap				UncheckedBmp;
	public GCHandle	 			UncheckedBmpGCh;

	public object				InvokeOn;
	public GCHandle	 			InvokeOnGCh;

	public Symbol				symCommand;

	public cMenu				ChildMenu;
	public GCHandle 			ChildMenuGCh;

	public cMenuItem()
	{
		// Caption and Description start as empty strings rather than null, so readers need no null
		// check.
		this.Caption = this.Caption ?? "";
		this.Description = this.Description ?? "";
	}
	} // cMenuItem
} // Classmate
