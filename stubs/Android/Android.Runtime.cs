// Stand-in for the Android API (Android.Runtime), written from the app's callers:
// MainApplication's (IntPtr, JniHandleOwnership) constructor. No member is used; pass default.
namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
    }
}
