/*
 * A StackLayout that builds one child view per item of a bound ItemsSource, using ItemDataTemplate
 * for each one. A change to ItemsSource, a CollectionChanged event from an observable source, or a
 * binding context change each trigger a full rebuild in PopulateItems. The rebuild clears and
 * recreates every child rather than updating children one by one. The static property-changed
 * callback moves the CollectionChanged subscription from the old collection to the new one, so
 * only the current source drives rebuilds.
 */
using System.Collections;
using System.Collections.Specialized;
using Microsoft.Maui.Controls;

namespace Cenovka.Controls
{
    public class BindableStackLayout : StackLayout
    {
        #region Constructor

        public BindableStackLayout()
        {
        }

        #endregion

        #region Bindable Properties and related Methods

        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(
            propertyName: nameof(ItemsSource),
            returnType: typeof(IEnumerable),
            declaringType: typeof(BindableStackLayout),
            defaultValue: default(IEnumerable),
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: ItemsSourceChanging);

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public static readonly BindableProperty ItemDataTemplateProperty = BindableProperty.Create(
            propertyName: nameof(ItemDataTemplate),
            returnType: typeof(DataTemplate),
            declaringType: typeof(BindableStackLayout),
            defaultValue: default(DataTemplate),
            defaultBindingMode: BindingMode.TwoWay);

        public DataTemplate ItemDataTemplate
        {
            get { return (DataTemplate)GetValue(ItemDataTemplateProperty); }
            set { SetValue(ItemDataTemplateProperty, value); }
        }

        static void ItemsSourceChanging(BindableObject bindable, object oldValue, object newValue)
        {
            // Unsubscribing here stops a replaced collection from still rebuilding this layout
            // when it changes later.
            if (oldValue != null && oldValue is INotifyCollectionChanged)
            {
                ((INotifyCollectionChanged)oldValue).CollectionChanged -= ((BindableStackLayout)bindable).OnCollectionChanged;
            }
            if (newValue != null && newValue is INotifyCollectionChanged)
            {
                ((INotifyCollectionChanged)newValue).CollectionChanged += ((BindableStackLayout)bindable).OnCollectionChanged;
            }
            ((BindableStackLayout)bindable).PopulateItems();
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Every kind of collection change, such as add, remove or reset, leads to the same full
        /// rebuild.
        /// </summary>
        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            PopulateItems();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            PopulateItems();
        }

        #endregion

        #region Private methods

        private void PopulateItems()
        {
            if (Children != null)
            {
                // Clearing happens before the null check, so setting ItemsSource to null leaves
                // the layout empty.
                Children.Clear();
                int count = 0;
                if (ItemsSource == null)
                    return;

                foreach (var item in ItemsSource)
                {
                    // ItemDataTemplate must be set whenever ItemsSource has items, because
                    // CreateContent is called on it directly. Content that is not a View is
                    // skipped and is not counted.
                    View view = ItemDataTemplate.CreateContent() as View;
                    if (view != null)
                    {
                        count++;
                        view.BindingContext = item;
                        // AutomationIds count up from 1 over the views actually added, so three
                        // items give Id1, Id2 and Id3.
                        view.AutomationId = $"Id{count}";
                        Children.Add(view);
                    }
                }
            }
        }

        #endregion
    }
}
