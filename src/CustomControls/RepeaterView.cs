/*
 * Rebuilds its children from scratch whenever ItemsSource or ItemTemplate is set: each item gets a
 * new view from the template, with that item as its binding context.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace WelteNor.CustomControls
{
    /// <summary>
    /// Stack of views built from ItemTemplate, one per item of ItemsSource, for short lists inside
    /// a list row.
    /// </summary>
    public class RepeaterView<T> : StackLayout
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable<T>), typeof(RepeaterView<T>),
                propertyChanged: (bindable, oldValue, newValue) => ((RepeaterView<T>)bindable).Populate());

        public IEnumerable<T> ItemsSource
        {
            get { return (IEnumerable<T>)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        private DataTemplate itemTemplate;
        public DataTemplate ItemTemplate
        {
            get { return itemTemplate; }
            // A plain field rather than a bindable property: setting it repopulates at once, and
            // while ItemsSource is still null Populate only clears.
            set { itemTemplate = value; Populate(); }
        }

        private void Populate()
        {
            Children.Clear();
            if (ItemsSource == null || ItemTemplate == null) return;
            foreach (var item in ItemsSource)
            {
                // The template must produce a ViewCell; any other root makes this cast throw.
                var view = ((ViewCell)ItemTemplate.CreateContent()).View;
                view.BindingContext = item;
                Children.Add(view);
            }
        }
    }
}
