/*
 * Wraps the Win32 message box. The constructor takes an owner, caption, text, style flags and a
 * beep flag, each optional and checked by type, and Show displays the box and returns the button
 * the user pressed.
 */
using System;
using System.Runtime.CompilerServices;
using VOWin32APILibrary;
using XSharp;
using static XSharp.RT.Functions;
using static XSharp.Core.Functions;
using static VOWin32APILibrary.Functions;




namespace Classmate
{
public class cTextBox
{
    protected unsafe void* hParent;
    protected string cCaption;
    protected string cText;
    protected uint dwType;
    protected bool lBeep;

    [XSharp.Internal.ClipperCallingConvention(new string[] { "oParent", "cCaption", "cText", "nType", "lBeep" })]
    public unsafe cTextBox(params __Usual[] args)
    {
        this.cCaption = this.cCaption ?? "";
        this.cText = this.cText ?? "";
        var nArgCount = args == null ? 0 : args.Length;
        var oParent = nArgCount >= 1 ? args[0] : __Usual._NIL;
        var cCaption = nArgCount >= 2 ? args[1] : __Usual._NIL;
        var cText = nArgCount >= 3 ? args[2] : __Usual._NIL;
        var dwType = nArgCount >= 4 ? args[3] : __Usual._NIL;
        var lBeep = nArgCount >= 5 ? args[4] : __Usual._NIL;

        // The owner is resolved by argument type. No argument uses the active window, and a
        // cWindow uses its handle. Any other object falls back to the active window, a raw pointer
        // is used as given, and any other type leaves hParent null.
        if (IsNil(oParent))
        {
            this.hParent = GetActiveWindow();
        }
        else
        {
            if (IsObject(oParent))
            {
                cWindow oWindow;
                if ((oParent == __Usual._NIL) || (!IsInstanceOf(__Usual.ToObject(oParent), "cWindow")))
                {
                    this.hParent = GetActiveWindow();
                }
                else
                {
                    oWindow = (cWindow)__Usual.ToObject(oParent);
                    this.hParent = oWindow.Handle();
                }
                    
            }
            else if (IsPtr(oParent))
            {
                this.hParent = (void*)oParent;
            }
        }

        // Arguments of the wrong type are ignored. Caption and text then keep the empty strings
        // set above, dwType stays 0 (an OK button only), and lBeep stays false.
        if (IsString(cCaption))
        {
            this.cCaption = (string)cCaption;
        }

        if (IsString(cText))
        {
            this.cText = (string)cText;
        }

        if (IsLong(dwType))
        {
            this.dwType = (uint)dwType;
        }

        if (IsLogic(lBeep))
        {
            this.lBeep = lBeep;
        }

        return;
    } // cTextBox

    public virtual unsafe int Show()
    {
        // Both strings are copied into unmanaged memory for the call and freed afterwards. The
        // result is MessageBox's ID of the chosen button, or 0 on failure.
        var vptrCaption = StringAlloc(this.cCaption);
        var vptrText = StringAlloc(this.cText);
        int nResult;

        if (this.lBeep )
        {
            VOWin32APILibrary.Functions.MessageBeep(0); 
        }

        nResult = VOWin32APILibrary.Functions.MessageBox(this.hParent, vptrText, vptrCaption, this.dwType ); 

        MemFree((IntPtr)vptrCaption);
        MemFree((IntPtr)vptrText);
        return nResult;

    } // Show
} // cTextBox
} // Classmate
