// Stand-in for the Android API (Android.Text), written from the app's callers:
// CustomPickerManager (EditText.InputType = InputTypes.Null, which keeps the keyboard away).
namespace Android.Text
{
    public enum InputTypes
    {
        Null,
    }
}
