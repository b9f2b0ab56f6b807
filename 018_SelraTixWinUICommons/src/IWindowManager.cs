/*
 * Contract for showing and closing a window, with no other members.
 */
namespace SelraTix.WinUI.Commons;

public interface IWindowManager
{
    void Show();
    void Close();
}
