/*
 * Window-procedure delegate signatures for controls, custom controls, dialogs and SDI windows,
 * each taking handle, message, wParam and lParam and returning int.
 */
namespace Classmate
{
    public unsafe delegate int _cControlProcDelegate(void* hWnd, uint uMsg, uint wParam, int lParam);

    public unsafe delegate int _cCustomControlProcDelegate(void* hWnd, uint uMsg, uint wParam, int lParam);

    public unsafe delegate int _cDialogProcDelegate(void* hWnd, uint uMsg, uint wParam, int lParam);

    public unsafe delegate int _cSDIProcDelegate(void* hWnd, uint uMsg, uint wParam, int lParam);
}
