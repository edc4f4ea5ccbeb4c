using Xamarin.Forms;

namespace WelteNor.CustomControls {
    /// <summary>
    /// Label with a corner radius of 12 and an opaque dark red background by default.
    /// </summary>
    public class CurvedLabel : Label {

        /// <summary>
        /// The bindable property for setting the corner radius
        /// </summary>
        public static readonly BindableProperty CurvedCornerRadiusProperty =
  BindableProperty.Create(propertyName: "CurvedCornerRadius",
                          returnType: typeof(double),
                          declaringType: typeof(CurvedLabel),
                          defaultValue: 12.0);

        /// <summary>
        /// Bindable Property for setting the background color
        /// </summary>
        public static readonly BindableProperty CurvedBackgroundColorProperty =
 BindableProperty.Create(propertyName: "CurvedBackgroundColor",
                         returnType: typeof(Color),
                         declaringType: typeof(CurvedLabel),
                         defaultValue: Color.FromHex("#ab0000"));

        /// <summary>
        /// Get or set the radius to use for the label
        /// </summary>
        public double CurvedCornerRadius {
            // Stored as a double, so bound values must be doubles or the cast throws.
            get { return (double)GetValue(CurvedCornerRadiusProperty); }
            set { SetValue(CurvedCornerRadiusProperty, value); }
        }

        /// <summary>
        /// Get or set the background color to use for the label
        /// </summary>
        public Color CurvedBackgroundColor {
            // Stored as a Color, so bound values must be Colors.
            get { return (Color)GetValue(CurvedBackgroundColorProperty); }
            set { SetValue(CurvedBackgroundColorProperty, value); }
        }
    }
}
