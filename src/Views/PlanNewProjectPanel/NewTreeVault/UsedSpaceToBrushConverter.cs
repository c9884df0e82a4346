/*
 * Turns a used-space fraction into a left-to-right bar brush: the Used color covers 0 up to the
 * fraction and the NotUsed color covers the rest. Both middle stops share one offset, which gives
 * a hard edge instead of a blend. One brush is created per converter instance, and each Convert
 * moves its stops and returns that same object. Every binding through one converter instance
 * therefore shares the brush.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace FTM.UI.PlanModule.Views.PlanNewProjectPanel.NewTreeVault
{
    /// <summary>
    /// Converts a used space factor to a gradient brush.
    /// </summary>
    public class UsedSpaceToBrushConverter : IValueConverter
    {
        #region Fiels

        /// <summary>
        /// These defaults are in place before the constructor runs, which reads them through the
        /// properties to color the stops.
        /// </summary>
        private Color _notUsed = Colors.White;
        private Color _used = Color.FromRgb(105, 178, 250);

        private readonly LinearGradientBrush _brush;
        private readonly GradientStop _startGradientStop;
        private readonly GradientStop _middle1GradientStop;
        private readonly GradientStop _middle2GradientStop;
        private readonly GradientStop _endGradientStop;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="UsedSpaceToBrushConverter" /> class.
        /// </summary>
        public UsedSpaceToBrushConverter()
        {
            _startGradientStop = new GradientStop(Used, 0);
            _middle1GradientStop = new GradientStop(Used, 0);
            _middle2GradientStop = new GradientStop(NotUsed, 0);
            _endGradientStop = new GradientStop(NotUsed, 1);

            // StartPoint (0,0) and EndPoint (1,0) make the offsets run horizontally across the
            // bound element's width.
            _brush = new LinearGradientBrush()
            {
                StartPoint = new Point(0, 0),
                EndPoint = new Point(1, 0),
                GradientStops =
                {
                    _startGradientStop,
                    _middle1GradientStop,
                    _middle2GradientStop,
                    _endGradientStop
                }
            };
        }

        #endregion

        #region Propertyes

        /// <summary>
        /// Gets or sets the not used.
        /// </summary>
        /// <value>The not used.</value>
        public Color NotUsed
        {
            get { return _notUsed; }
            set
            {
                _notUsed = value;
                // Recolors the existing stops, so a brush that was already returned changes too.
                _middle2GradientStop.Color = value;
                _endGradientStop.Color = value;
            }
        }

        /// <summary>
        /// Gets or sets the used.
        /// </summary>
        /// <value>The used.</value>
        public Color Used
        {
            get { return _used; }
            set
            {
                _used = value;
                _startGradientStop.Color = value;
                _middle1GradientStop.Color = value;
            }
        }

        #endregion

        #region IValueConverter

        /// <summary>
        /// Convert used space factor to Brush
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Example: 0.3 puts the edge at 30% of the width, 1.7 clamps to 1 (all Used), -0.2
            // clamps to 0, and any non-double value such as null or an int also gives 0 (all
            // NotUsed).
            if (value is double)
            {
                var usedSpaceFactor = (double)value;
                UpdateMiddle(Math.Min(Math.Max(0, usedSpaceFactor), 1));
            }
            else
            {
                UpdateMiddle(0);
            }

            return _brush;
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion

        /// <summary>
        /// Moving both middle stops together keeps the boundary sharp at the given offset.
        /// </summary>
        private void UpdateMiddle(double value)
        {
            _middle1GradientStop.Offset = value;
            _middle2GradientStop.Offset = value;
        }
    }
}
