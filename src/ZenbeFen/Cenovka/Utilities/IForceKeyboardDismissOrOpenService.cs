namespace Cenovka.Utilities;

/// <summary>
/// Hides or shows the soft keyboard; resolved through DependencyService.
/// </summary>
public interface IForceKeyboardDismissOrOpenService
{
    void DismissKeyboard();

    void OpenKeyboard();
}
