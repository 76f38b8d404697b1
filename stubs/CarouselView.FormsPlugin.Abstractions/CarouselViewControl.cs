// Stand-in for the CarouselView.FormsPlugin plug-in, which no registry here serves. It holds the
// views it shows and the position of the one on screen. As the plug-in's renderer does once the
// carousel is on screen, PositionSelected is raised for the current position when its page
// first appears, and on every change of Position after that (a swipe).
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;

namespace CarouselView.FormsPlugin.Abstractions
{
    public class PositionSelectedEventArgs : EventArgs
    {
        public int NewValue { get; set; }
    }

    public class CarouselViewControl : View
    {
        public static readonly BindableProperty PositionProperty = BindableProperty.Create(nameof(Position), typeof(int),
            typeof(CarouselViewControl), 0, propertyChanged: (bindable, oldValue, newValue) => ((CarouselViewControl)bindable).RaisePositionSelected());

        IEnumerable itemsSource;

        public event EventHandler<PositionSelectedEventArgs> PositionSelected;

        public bool ShowIndicators { get; set; }

        public int Position
        {
            get => (int)GetValue(PositionProperty);
            set => SetValue(PositionProperty, value);
        }

        public IEnumerable ItemsSource
        {
            get => itemsSource;
            set
            {
                itemsSource = value;
                // The views are shown inside the carousel, so they join its tree and navigate
                // through its page.
                foreach (var view in value.OfType<View>())
                    view.Parent = this;
            }
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            WatchForPage();
        }

        // Walks up to the page; where the tree is not joined to one yet, waits for the top element
        // to get a parent.
        void WatchForPage()
        {
            Element element = this;
            while (!(element is Page) && element.Parent != null)
                element = element.Parent;

            if (element is Page page)
            {
                page.Appearing -= Page_Appearing;
                page.Appearing += Page_Appearing;
            }
            else
                element.PropertyChanged += Top_PropertyChanged;
        }

        void Top_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(Parent))
                return;
            ((Element)sender).PropertyChanged -= Top_PropertyChanged;
            WatchForPage();
        }

        void Page_Appearing(object sender, EventArgs e)
        {
            ((Page)sender).Appearing -= Page_Appearing;
            RaisePositionSelected();
        }

        void RaisePositionSelected() => PositionSelected?.Invoke(this, new PositionSelectedEventArgs { NewValue = Position });
    }
}
