// Stand-in for the Android API (Android.Views), written from the app's callers:
// CustomPickerManager (View, View.IOnClickListener, View.KeyEventArgs, KeyEvent.ScanCode, Keycode,
// MotionEvent.Action, MotionEventActions.Up, View.Parent.Parent, CallOnClick) and TaskPage
// (OnPageKeyDown(Keycode, KeyEvent)), ForceKeyboardDismissOrOpenService (ClearFocus). Nothing here draws or produces input by itself.
using System;
using Android.Graphics.Drawables;

namespace Android.Views
{
    /// <summary>Whatever holds a view (a layout, or a renderer around a native view).</summary>
    public interface IViewParent
    {
        IViewParent? Parent { get; }
    }

    /// <summary>A native view.</summary>
    public class View
    {
        private IOnClickListener? onClickListener;

        public interface IOnClickListener
        {
            void OnClick(View? v);
        }

        /// <summary>A key pressed while the view has focus; set Handled to keep it from going further.</summary>
        public class KeyEventArgs : EventArgs
        {
            public KeyEventArgs(Keycode keyCode, KeyEvent? e)
            {
                KeyCode = keyCode;
                Event = e;
            }

            public Keycode KeyCode { get; }

            public KeyEvent? Event { get; }

            public bool Handled { get; set; }
        }

#pragma warning disable CS0067 // no keyboard sends keys to a native view here
        public event EventHandler<KeyEventArgs>? KeyPress;
#pragma warning restore CS0067

        public IViewParent? Parent { get; }

        public Drawable? Background { get; }

        public bool Focusable { get; set; }

        public bool Clickable { get; set; }

        public bool IsFocused { get; private set; }

        /// <summary>Finds a child view by id; a view here has no children, so there is none.</summary>
        public View? FindViewById(int id) => null;

        public void SetOnClickListener(IOnClickListener? l)
        {
            onClickListener = l;
        }

        /// <summary>Calls the click listener, if one is set; returns whether one was called.</summary>
        public bool CallOnClick()
        {
            if (onClickListener == null)
                return false;
            onClickListener.OnClick(this);
            return true;
        }

        public void ClearFocus() => IsFocused = false;

        public bool RequestFocus()
        {
            IsFocused = true;
            return true;
        }
    }

    /// <summary>A hardware key press.</summary>
    public class KeyEvent
    {
        public KeyEvent(int scanCode)
        {
            ScanCode = scanCode;
        }

        /// <summary>The device's own code for the key (the EAN scanner's button has its own).</summary>
        public int ScanCode { get; }
    }

    public enum Keycode
    {
        Home,
        Back,
        DpadUp,
        DpadDown,
        DpadLeft,
        DpadRight,
        DpadCenter,
        VolumeUp,
        VolumeDown,
        HeadsetHook,
        MediaButton,
    }

    /// <summary>A touch on the screen.</summary>
    public class MotionEvent
    {
        public MotionEvent(MotionEventActions action)
        {
            Action = action;
        }

        public MotionEventActions Action { get; }
    }

    public enum MotionEventActions
    {
        Up,
    }
}
