using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Zendeno.ControlLibrary
{
    public partial class TypeRectangle : UserControl
    {
        public TypeRectangle()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Identifies the TypeRectangleIconData dependency property.
        /// </summary>
        public readonly static DependencyProperty TypeRectangleIconDataProperty = DependencyProperty.Register("TypeRectangleIconData", typeof(Geometry), typeof(TypeRectangle), new UIPropertyMetadata(Geometry.Parse("F1 M 7.5 , 0C 11.64 , 0 15 , 3.36 15 , 7.5C 15 , 11.64 11.64 , 15 7.5 , 15C 3.36 , 15 0 , 11.64 0 , 7.5C 0 , 3.36 3.36 , 0 7.5 , 0 Z M 7 , 12L 8 , 12C 8.55 , 12 9 , 11.55 9 , 11L 9 , 7C 9 , 6.45 8.55 , 6 8 , 6L 7 , 6C 6.45 , 6 6 , 6.45 6 , 7L 6 , 11C 6 , 11.55 6.45 , 12 7 , 12 Z M 7 , 5L 8 , 5C 8.55 , 5 9 , 4.55 9 , 4C 9 , 3.45 8.55 , 3 8 , 3L 7 , 3C 6.45 , 3 6 , 3.45 6 , 4C 6 , 4.55 6.45 , 5 7 , 5 Z")));

        /// <summary>
        /// Gets or sets the geometry used to draw the TypeRectangleIconData.
        /// </summary>
        public Geometry TypeRectangleIconData
        {
            get
            {
                return (Geometry)GetValue(TypeRectangleIconDataProperty);
            }
            set
            {
                SetValue(TypeRectangleIconDataProperty, value);
            }
        }

        /// <summary>
        /// Identifies the TypeRectangleIconDataWidth dependency property.
        /// </summary>
        public readonly static DependencyProperty TypeRectangleIconDataWidthProperty = DependencyProperty.Register("TypeRectangleIconDataWidth", typeof(double), typeof(TypeRectangle), new UIPropertyMetadata(15.0));

        /// <summary>
        /// Gets or sets the Width of the TypeRectangleIconData.
        /// </summary>
        public double TypeRectangleIconDataWidth
        {
            get
            {
                return (double)GetValue(TypeRectangleIconDataWidthProperty);
            }
            set
            {
                SetValue(TypeRectangleIconDataWidthProperty, value);
            }
        }

        /// <summary>
        /// Identifies the TypeRectangleIconDataHeight dependency property.
        /// </summary>
        public readonly static DependencyProperty TypeRectangleIconDataHeightProperty = DependencyProperty.Register("TypeRectangleIconDataHeight", typeof(double), typeof(TypeRectangle), new UIPropertyMetadata(15.0));

        /// <summary>
        /// Gets or sets the Height of the TypeRectangleIconData.
        /// </summary>
        public double TypeRectangleIconDataHeight
        {
            get
            {
                return (double)GetValue(TypeRectangleIconDataHeightProperty);
            }
            set
            {
                SetValue(TypeRectangleIconDataHeightProperty, value);
            }
        }

        /// <summary>
        /// Identifies the TypeRectangleIconBrush dependency property.
        /// </summary>
        public readonly static DependencyProperty TypeRectangleIconBrushProperty = DependencyProperty.Register("TypeRectangleIconBrush", typeof(Brush), typeof(TypeRectangle), new UIPropertyMetadata(Brushes.LightGray));

        /// <summary>
        /// Gets or sets the Brush used to draw the TypeRectangleIconData.
        /// </summary>
        public Brush TypeRectangleIconBrush
        {
            get
            {
                return (Brush)GetValue(TypeRectangleIconBrushProperty);
            }
            set
            {
                SetValue(TypeRectangleIconBrushProperty, value);
            }
        }

        /// <summary>
        /// Identifies the TypeRectangleContent dependency property.
        /// </summary>
        public readonly static DependencyProperty TypeRectangleContentProperty = DependencyProperty.Register("TypeRectangleContent", typeof(object), typeof(TypeRectangle), new UIPropertyMetadata(null));

        /// <summary>
        /// Gets or sets the content of the TypeRectangleContent.
        /// </summary>
        public object TypeRectangleContent
        {
            get
            {
                return GetValue(TypeRectangleContentProperty);
            }
            set
            {
                SetValue(TypeRectangleContentProperty, value);
            }
        }

        /// <summary>
        /// Identifies the TypeRectangleBorderBrush dependency property.
        /// </summary>
        public readonly static DependencyProperty TypeRectangleBorderBrushProperty = DependencyProperty.Register("TypeRectangleBorderBrush", typeof(Brush), typeof(TypeRectangle), new UIPropertyMetadata(null));

        /// <summary>
        /// Gets or sets the Border of the TypeRectangleBorderBrush.
        /// </summary>
        public Brush TypeRectangleBorderBrush
        {
            get
            {
                return (Brush)GetValue(TypeRectangleBorderBrushProperty);
            }
            set
            {
                SetValue(TypeRectangleBorderBrushProperty, value);
            }
        }

        /// <summary>
        /// Identifies the TypeRectangleBackground dependency property.
        /// </summary>
        public readonly static DependencyProperty TypeRectangleBackgroundProperty = DependencyProperty.Register("TypeRectangleBackground", typeof(Brush), typeof(TypeRectangle), new UIPropertyMetadata(null));

        /// <summary>
        /// Gets or sets the Background of the TypeRectangleBackground.
        /// </summary>
        public Brush TypeRectangleBackground
        {
            get
            {
                return (Brush)GetValue(TypeRectangleBackgroundProperty);
            }
            set
            {
                SetValue(TypeRectangleBackgroundProperty, value);
            }
        }

        /// <summary>
        /// Identifies the ContentPadding dependency property.
        /// </summary>
        public readonly static DependencyProperty ContentPaddingProperty = DependencyProperty.Register("ContentPadding", typeof(Thickness), typeof(TypeRectangle), new UIPropertyMetadata(new Thickness(0)));

        /// <summary>
        /// Gets or sets the TypeRectangleContent padding.
        /// </summary>
        public Thickness ContentPadding
        {
            get
            {
                return (Thickness)GetValue(ContentPaddingProperty);
            }
            set
            {
                SetValue(ContentPaddingProperty, value);
            }
        }
    }
}
