/*
 * A DatePicker that also accepts no date at all. When NullableDate is null it shows a translated
 * placeholder, and when NullableDate has a value it applies NullableDateFormat and copies the
 * value into Date. UpdateDate is the one place that brings the two into line, and it is called
 * from both property-changed callbacks, from the CLR setters and on binding context changes. In
 * the other direction, any change to Date is copied back into NullableDate, so a date the user
 * picks becomes a non-null value for two-way bindings.
 */
using mikonboard.shared.xapps;
using Microsoft.Maui.Controls;
using System;

namespace Cenovka.Controls
{
    public class CustomDatePicker : DatePicker
    {
        public static readonly BindableProperty NullableDateProperty =
            BindableProperty.Create(nameof(NullableDate), typeof(DateTime?), typeof(CustomDatePicker), default(DateTime?), BindingMode.TwoWay, propertyChanged: NullableDatePropertyChanged);
        public static readonly BindableProperty NullableDateFormatProperty =
            BindableProperty.Create(nameof(NullableDateFormat), typeof(string), typeof(CustomDatePicker), default(string?), BindingMode.TwoWay, propertyChanged: NullableDateFormatPropertyChanged);
        private readonly ITranslatorService _translatorService;

        private static void NullableDatePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var datePicker = (CustomDatePicker)bindable;
            datePicker.UpdateDate();
        }

        private static void NullableDateFormatPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var datePicker = (CustomDatePicker)bindable;
            datePicker.UpdateDate();
        }

        public CustomDatePicker()
        {
            // The translator is resolved once, in the constructor, so the service locator must be
            // set up before any picker is created.
            _translatorService = XAppsServiceLocator.Resolve<ITranslatorService>();
            this.Focused += CustomDatePicker_Focused;
        }

        private void CustomDatePicker_Focused(object? sender, FocusEventArgs e)
        {
        }

        public DateTime? NullableDate
        {
            get => (DateTime?)GetValue(NullableDateProperty);
            set
            {
                SetValue(NullableDateProperty, value);
                UpdateDate();
            }
        }

        public string NullableDateFormat
        {
            get => (string)GetValue(NullableDateFormatProperty);
            set
            {
                SetValue(NullableDateFormatProperty, value);
                UpdateDate();
            }
        }

        private void UpdateDate()
        {
            if (this.NullableDate.HasValue)
            {
                // If NullableDateFormat is null, Format is set to null as well.
                this.Format = this.NullableDateFormat;
                this.Date = this.NullableDate.Value;
            }
            else
            {
                // Double quotes are stripped from the translated text and the result is wrapped in
                // quotes. The format string then treats the placeholder as literal text, not as
                // date format specifiers.
                var text = _translatorService.GetText("SetDate").Replace("\"", "").Trim();
                this.Format = $"\"{text}\"";
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            UpdateDate();
        }

        protected override void OnPropertyChanged(string? propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            Log.Default.LogDebug($"{nameof(CustomDatePicker)}.{nameof(OnPropertyChanged)}('{propertyName}')");

            // Copying Date into NullableDate means the placeholder is replaced by the date as soon
            // as a date is set.
            if (propertyName == nameof(this.Date))
                this.NullableDate = this.Date;
        }
   }
}
