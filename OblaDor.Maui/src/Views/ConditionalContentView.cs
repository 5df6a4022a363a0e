/*
 * Displays one of two views chosen by a bindable bool: Content becomes TrueView when Condition is
 * true, otherwise FalseView. Any of the three properties may be bound or set in any order.
 */
using Microsoft.Maui.Controls;

namespace OblaDor.Maui.Views
{
    public class ConditionalContentView : ContentView
    {
        /// <summary>
        /// Defaults to false. Until one of the three properties changes, no callback has run and
        /// Content stays at its initial value.
        /// </summary>
        public static readonly BindableProperty ConditionProperty =
            BindableProperty.Create(nameof(Condition), typeof(bool), typeof(ConditionalContentView), default(bool),
                propertyChanged: OnContentPropertyChanged);

        public static readonly BindableProperty TrueViewProperty =
            BindableProperty.Create(nameof(TrueView), typeof(View), typeof(ConditionalContentView),
                propertyChanged: OnContentPropertyChanged);

        public static readonly BindableProperty FalseViewProperty =
            BindableProperty.Create(nameof(FalseView), typeof(View), typeof(ConditionalContentView),
                propertyChanged: OnContentPropertyChanged);

        public bool Condition
        {
            get => (bool)GetValue(ConditionProperty);
            set => SetValue(ConditionProperty, value);
        }

        public View TrueView
        {
            get => (View)GetValue(TrueViewProperty);
            set => SetValue(TrueViewProperty, value);
        }

        public View FalseView
        {
            get => (View)GetValue(FalseViewProperty);
            set => SetValue(FalseViewProperty, value);
        }

        /// <summary>
        /// Shared by all three properties, so changing either view or the condition recomputes
        /// Content. For example, replacing TrueView while Condition is false re-applies FalseView.
        /// </summary>
        private static void OnContentPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var conditionalContentView = (ConditionalContentView)bindable;
            conditionalContentView.UpdateContent();
        }

        private void UpdateContent()
        {
            // If the chosen view is null, Content is cleared.
            Content = Condition ? TrueView : FalseView;
        }
    }

}
