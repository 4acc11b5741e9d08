/*
 * Turns an Android EditText into a picker trigger. Init blocks typed input, hooks key presses and
 * attaches a shared click listener, which passes each click to the IPickerRenderer found as the
 * view's parent or three levels up. Allow-listed navigation, volume and media keys and scanner
 * activation codes keep their normal handling, while any other key is consumed and opens the
 * picker. Dispose detaches both hooks from the EditText it is given.
 */
using Android.Views;
using View = Android.Views.View;
using Microsoft.Maui.Controls.Compatibility.Platform.Android;
using ZenbeFen.Utilities;
using AndroidX.Lifecycle;
using Android.Util;
using Android.Widget;

namespace Cenovka.Droid.Utilities
{
    public class CustomPickerManager
    {
        /// <summary>
        /// Holds no state, so one shared instance serves every EditText.
        /// </summary>
        private class PickerListener : Java.Lang.Object, View.IOnClickListener
        {
            public static readonly PickerListener Instance = new PickerListener();
            public void OnClick(View? v)
            {
                if (v is View v2)
                {
                    // found candidate
                    if (v2.Parent is IPickerRenderer iPickerController)
                    {
                        iPickerController.OnClick();
                    }
                    else if (v2.Parent?.Parent?.Parent is IPickerRenderer iPickerController2)
                    {
                        // Tried when the direct parent is not a renderer; if neither level is one,
                        // the click does nothing.
                        iPickerController2.OnClick();
                    }
                }
            }
        }

        private static readonly HashSet<Keycode> availableKeys = new() {
            Keycode.Back,
            Keycode.Home,
            Keycode.VolumeUp,
            Keycode.VolumeDown,
            Keycode.DpadCenter,
            Keycode.DpadDown,
            Keycode.DpadLeft,
            Keycode.DpadRight,
            Keycode.DpadUp,
            Keycode.HeadsetHook,
            Keycode.MediaButton
        };

        public static void Init(EditText editText)
        {
            editText.Focusable = true;
            editText.Clickable = true;
            // A Null input type means no soft keyboard is offered for the field.
            editText.InputType = Android.Text.InputTypes.Null;
            editText.KeyPress += OnKeyPress;
            editText.SetOnClickListener(PickerListener.Instance);
        }

        /// <summary>
        /// The first touch release on an unfocused field only requests focus, and OnFocusChanged
        /// decides whether that focus opens the popup.
        /// </summary>
        public static void OnTouchEvent(EditText sender, MotionEvent e)
        {
            if (e.Action == MotionEventActions.Up && !sender.IsFocused)
            {
                //If not touched yet
                sender.RequestFocus();
            }
        }

        /// <summary>
        /// The flag is cleared on every focus change, so each setting of ShowPopupOnFocus opens the
        /// popup no more than once.
        /// </summary>
        public static void OnFocusChanged(bool gainFocus, EditText sender, IPopupTrigger popupTrigger)
        {
            if (gainFocus && popupTrigger.ShowPopupOnFocus)
                sender.CallOnClick();

            popupTrigger.ShowPopupOnFocus = false;
        }

        private static void OnKeyPress(object? sender, View.KeyEventArgs e)
        {
            //If key code is part of the list of available keys,
            //let the event propagate to the normal flow
            if (availableKeys.Contains(e.KeyCode))
            {
                e.Handled = false;
                return;
            }

            //sometimes the scanner buttons is emulated as enter keydown +  list: 61 = tab; 66 = Enter
            if (e.Event != null && ScanCodeHelper.IsActivateEanScannerCode(e.Event.ScanCode))
            {
                // Scan codes that ScanCodeHelper reports as scanner activation are also left
                // unhandled, like the allow-listed keys.
                e.Handled = false;
                return;
            }

            //If it's not a key contained, don't propagate the event,
            //and open the spinner
            e.Handled = true;
            (sender as View)?.CallOnClick();
        }

        public static void Dispose(EditText editText)
        {
            editText.KeyPress -= OnKeyPress;
            editText.SetOnClickListener(null);
        }
    }
}
