/*
 * Window-procedure signatures: handle, message, wParam and lParam in, an int result out.
 */
namespace Classmate
{
    public unsafe delegate int _cMDIChildProcDelegate(void* hWnd, uint uMsg, uint wParam, int lParam);

    public unsafe delegate int _cMDIShellProcDelegate(void* hWnd, uint uMsg, uint wParam, int lParam);
}
