/*
 * One process-wide raw pointer, null until some code assigns it.
 */
namespace Classmate_Gui
{
    internal static class Globals
    {
        internal static unsafe void* hLangDLL;
    }
}
