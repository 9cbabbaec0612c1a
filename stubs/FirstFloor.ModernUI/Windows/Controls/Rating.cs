// Stand-in for FirstFloor.ModernUI.Windows.Controls.Rating (modified ModernUI): five stars; a click sets the value
// and raises RatingChangedByClick with the old and new value.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace FirstFloor.ModernUI.Windows.Controls
{
    public class RatingChangedEventArgs : EventArgs
    {
        public int OldValue { get; set; }

        public int NewValue { get; set; }
    }

    public class Rating : Control
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value), typeof(int), typeof(Rating),
            new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (o, e) => ((Rating)o).UpdateStars()));

        const int StarCount = 5;
        Panel stars;

        static Rating()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Rating), new FrameworkPropertyMetadata(typeof(Rating)));
        }

        public event EventHandler<RatingChangedEventArgs> RatingChangedByClick;

        public int Value
        {
            get => (int)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            stars = GetTemplateChild("PART_Stars") as Panel;
            if (stars == null)
                return;
            stars.Children.Clear();
            for (var i = 1; i <= StarCount; i++)
            {
                var star = new TextBlock { Tag = i, Cursor = Cursors.Hand, Padding = new Thickness(1, 0, 1, 0) };
                star.MouseLeftButtonUp += (s, e) =>
                {
                    var args = new RatingChangedEventArgs { OldValue = Value, NewValue = (int)((TextBlock)s).Tag };
                    Value = args.NewValue;
                    RatingChangedByClick?.Invoke(this, args);
                };
                stars.Children.Add(star);
            }
            UpdateStars();
        }

        void UpdateStars()
        {
            if (stars == null)
                return;
            foreach (TextBlock star in stars.Children)
                star.Text = (int)star.Tag <= Value ? "★" : "☆";
        }
    }
}
