/*
 * A WPF control with no logic of its own that exposes two bindable dependency properties, a busy
 * flag and a brush, for a template or style to render.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FTM.UI.PlanModule.Views.PlanNewProjectPanel.DownloadTreePanel
{
	/// <summary>
	/// Busy indicator control
	/// </summary>
	public class BusyIndicator : Control
	{
		/// <summary>
		/// Registered without metadata, so IsBusy defaults to false.
		/// </summary>
		public static readonly DependencyProperty IsBusyProperty =
			DependencyProperty.Register("IsBusy", typeof(bool),
			typeof(BusyIndicator));

		public bool IsBusy
		{
			get { return (bool)GetValue(IsBusyProperty); }
			set { SetValue(IsBusyProperty, value); }
		}

		/// <summary>
		/// Defaults to Brushes.Gray when no value is set.
		/// </summary>
		public static readonly DependencyProperty IndicatorBrushProperty =
			DependencyProperty.Register("IndicatorBrush", typeof(Brush),
			typeof(BusyIndicator), new PropertyMetadata(Brushes.Gray));

		public Brush IndicatorBrush
		{
			get { return (Brush)GetValue(IndicatorBrushProperty); }
			set { SetValue(IndicatorBrushProperty, value); }
		}
	}
}
