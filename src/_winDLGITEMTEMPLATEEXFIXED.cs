/*
 * Fixed head of an extended dialog item template, 24 bytes; class, title and creation data follow
 * it in memory.
 */
using System.Runtime.InteropServices;
using XSharp.Internal;

namespace Classmate
{
    [StructLayout(LayoutKind.Sequential, Pack = 1), VoStruct(24, 4)]
    public struct _winDLGITEMTEMPLATEEXFIXED
    {
        public uint helpID;
        public uint exStyle;
        public uint style;
        public short x;
        public short y;
        public short cx;
        public short cy;
        public uint id;
    }
}
