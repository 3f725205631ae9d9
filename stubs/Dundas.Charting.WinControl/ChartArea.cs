// Stand-in for the outside charting library (Dundas.Charting.WinControl): chart areas, axes and axis labels.
// Written from the callers only; it keeps what is set so that it can be read back; no real rendering.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;

namespace Dundas.Charting.WinControl
{
	public class ChartAreaCollection : ChartElementCollection<ChartArea>
	{
		internal ChartAreaCollection(Chart chart) : base(chart)
		{
		}

		public ChartArea Add(string name)
		{
			ChartArea area = new ChartArea();
			area.Name = name;
			this.Add(area);
			return area;
		}
	}

	public class ChartArea3DStyle
	{
		public bool Enable3D { get; set; }
	}

	public class ChartArea3D : ChartNamedElement
	{
		private ChartArea3DStyle area3DStyle = new ChartArea3DStyle();

		public ChartArea3DStyle Area3DStyle
		{
			get { return this.area3DStyle; }
		}
	}

	public class ChartArea : ChartArea3D
	{
		public ChartArea()
		{
			this.AxisX = new Axis(this, AxisName.X);
			this.AxisY = new Axis(this, AxisName.Y);
			this.AxisX2 = new Axis(this, AxisName.X2);
			this.AxisY2 = new Axis(this, AxisName.Y2);
			this.CursorX = new Cursor();
		}

		public Axis AxisX { get; private set; }
		public Axis AxisY { get; private set; }
		public Axis AxisX2 { get; private set; }
		public Axis AxisY2 { get; private set; }

		public Axis[] Axes
		{
			get { return new Axis[] { this.AxisX, this.AxisY, this.AxisX2, this.AxisY2 }; }
		}

		public Cursor CursorX { get; private set; }
		public Color BackColor { get; set; }
		public GradientType BackGradientType { get; set; }
		public Color BackGradientEndColor { get; set; }
		public ChartHatchStyle BackHatchStyle { get; set; }
		public Color BorderColor { get; set; }
		public ChartDashStyle BorderStyle { get; set; }
		public int BorderWidth { get; set; }

		/// <summary>Recalculates the axes; they are computed from the data whenever they are read.</summary>
		public void ReCalc()
		{
		}

		/// <summary>Series shown in this area, in order.</summary>
		internal List<Series> GetSeries()
		{
			List<Series> list = new List<Series>();
			if (this.chart != null)
			{
				foreach (Series s in this.chart.Series)
				{
					if (s.ChartArea == this.Name)
					{
						list.Add(s);
					}
				}
			}
			return list;
		}
	}

	/// <summary>
	/// An axis. X axes run from 0 to (number of points + 1), point i (0-based) sitting at x = i + 1;
	/// Y axes run from min(0, lowest value) to 110% of the highest value. Pixel positions follow Chart.GetPlotRectangle().
	/// </summary>
	public class Axis
	{
		private ChartArea area;

		internal Axis(ChartArea area, AxisName type)
		{
			this.area = area;
			this.Type = type;
			this.MajorTickMark = new TickMark();
			this.MinorTickMark = new TickMark();
			this.ScrollBar = new AxisScrollBar();
			this.CustomLabels = new CustomLabelsCollection();
			this.View = new AxisDataView(this);
			this.LabelStyle = new LabelStyle();
			this.MajorGrid = new Grid();
		}

		public AxisName Type { get; private set; }
		public LabelsAutoFitStyle LabelsAutoFitStyle { get; set; }
		public TickMark MajorTickMark { get; private set; }
		public TickMark MinorTickMark { get; private set; }
		public int LabelsAutoFitMinFontSize { get; set; }
		public IntervalAutoMode IntervalAutoMode { get; set; }
		public AxisScrollBar ScrollBar { get; private set; }
		public CustomLabelsCollection CustomLabels { get; private set; }
		public AxisDataView View { get; private set; }
		public LabelStyle LabelStyle { get; private set; }
		public Grid MajorGrid { get; private set; }

		public double Maximum
		{
			get
			{
				double min, max;
				this.GetRange(out min, out max);
				return max;
			}
		}

		internal bool IsX
		{
			get { return this.Type == AxisName.X || this.Type == AxisName.X2; }
		}

		internal void GetRange(out double min, out double max)
		{
			min = 0;
			max = 0;
			foreach (Series s in this.area.GetSeries())
			{
				if (this.IsX)
				{
					max = Math.Max(max, s.Points.Count);
					continue;
				}
				foreach (DataPoint p in s.Points)
				{
					min = Math.Min(min, p.YValues[0]);
					max = Math.Max(max, p.YValues[0]);
				}
			}
			max = this.IsX ? max + 1 : (max > min ? max + (max - min) * 0.1 : min + 1);
		}

		/// <summary>Converts a pixel position (x for X axes, y for Y axes) to an axis value.</summary>
		public double PixelPositionToValue(double position)
		{
			if (this.area.chart == null)
			{
				return double.NaN;
			}
			Rectangle plot = this.area.chart.GetPlotRectangle();
			double min = this.View.GetViewMinimum();
			double max = this.View.GetViewMaximum();
			return this.IsX ? min + (position - plot.Left) * (max - min) / plot.Width
				: min + (plot.Bottom - position) * (max - min) / plot.Height;
		}

		internal float ValueToPixel(double value, Rectangle plot)
		{
			double min = this.View.GetViewMinimum();
			double r = (value - min) / (this.View.GetViewMaximum() - min);
			return (float)(this.IsX ? plot.Left + r * plot.Width : plot.Bottom - r * plot.Height);
		}
	}

	public class TickMark
	{
		public bool Enabled { get; set; }
		public double Interval { get; set; }
		public Color LineColor { get; set; }
	}

	public class AxisScrollBar
	{
		public bool PositionInside { get; set; }
		public ScrollBarButtonStyle Buttons { get; set; }
		public Color BackColor { get; set; }
	}

	public class LabelStyle
	{
		public double Interval { get; set; }
	}

	public class Grid
	{
		public bool Enabled { get; set; }
	}

	/// <summary>The visible range of an axis: Position and Size are NaN when not zoomed.</summary>
	public class AxisDataView
	{
		private Axis axis;
		private Stack<double[]> states = new Stack<double[]>();

		internal AxisDataView(Axis axis)
		{
			this.axis = axis;
			this.Position = double.NaN;
			this.Size = double.NaN;
		}

		public double Position { get; set; }
		public double Size { get; set; }

		public double GetViewMinimum()
		{
			double min, max;
			this.axis.GetRange(out min, out max);
			return double.IsNaN(this.Size) || double.IsNaN(this.Position) ? min : this.Position;
		}

		public double GetViewMaximum()
		{
			double min, max;
			this.axis.GetRange(out min, out max);
			return double.IsNaN(this.Size) ? max : this.GetViewMinimum() + this.Size;
		}

		public void Zoom(double viewPosition, double viewSize, DateTimeIntervalType viewSizeType, bool saveState)
		{
			this.states.Push(new double[] { this.Position, this.Size });
			this.Position = viewPosition;
			this.Size = viewSize;
		}

		/// <summary>Goes back to the last saved view, or to the whole axis.</summary>
		public void ZoomReset()
		{
			double[] state = this.states.Count > 0 ? this.states.Pop() : new double[] { double.NaN, double.NaN };
			this.Position = state[0];
			this.Size = state[1];
		}
	}

	public class Cursor
	{
		public bool UserSelection { get; set; }
	}

	public class CustomLabelsCollection : Collection<CustomLabel>
	{
	}

	public class CustomLabel
	{
		public CustomLabel(double fromPosition, double toPosition, string text, int rowIndex, LabelMark mark)
		{
			this.From = fromPosition;
			this.To = toPosition;
			this.Text = text;
			this.RowIndex = rowIndex;
			this.Image = string.Empty;
		}

		public object Tag { get; set; }
		public double From { get; set; }
		public double To { get; set; }
		public string Text { get; set; }
		public int RowIndex { get; set; }

		/// <summary>Name of an entry in Chart.Images drawn at the left of the label, or "".</summary>
		public string Image { get; set; }
		public Color ImageTranspColor { get; set; }
	}
}
