// Stand-in for the outside charting library (Dundas.Charting.WinControl): series and data points.
// Written from the callers only; it keeps what is set so that it can be read back; no real rendering.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Globalization;

namespace Dundas.Charting.WinControl
{
	/// <summary>Base of the chart elements that have a name.</summary>
	public abstract class ChartNamedElement
	{
		internal Chart chart;
		private string name = string.Empty;

		public virtual string Name
		{
			get { return this.name; }
			set { this.name = value ?? string.Empty; }
		}
	}

	/// <summary>Ordered collection of named elements of a chart; elements added without a name get one.</summary>
	public class ChartElementCollection<T> : Collection<T> where T : ChartNamedElement
	{
		internal Chart chart;

		internal ChartElementCollection(Chart chart)
		{
			this.chart = chart;
		}

		public int IndexOf(string name)
		{
			for (int i = 0; i < this.Count; i++)
			{
				if (this[i].Name == name)
				{
					return i;
				}
			}
			return -1;
		}

		public int GetIndex(string name)
		{
			return this.IndexOf(name);
		}

		public T this[string name]
		{
			get
			{
				int i = this.IndexOf(name);
				return i < 0 ? null : this[i];
			}
		}

		protected override void InsertItem(int index, T item)
		{
			if (item.Name.Length == 0)
			{
				int n = this.Count + 1;
				while (this.IndexOf(typeof(T).Name + n) >= 0)
				{
					n++;
				}
				item.Name = typeof(T).Name + n;
			}
			item.chart = this.chart;
			base.InsertItem(index, item);
		}
	}

	/// <summary>Appearance and custom attributes shared by series and data points.</summary>
	public class DataPointAttributes : ChartNamedElement
	{
		internal Color color = Color.Empty;
		internal Dictionary<string, string> attributes = new Dictionary<string, string>();

		/// <summary>Custom attribute; null when not set.</summary>
		public string this[string name]
		{
			get
			{
				string value;
				return this.attributes.TryGetValue(name, out value) ? value : null;
			}
			set { this.attributes[name] = value; }
		}

		public bool IsAttributeSet(string name)
		{
			return this.attributes.ContainsKey(name);
		}

		public virtual Color Color
		{
			get { return this.color; }
			set { this.color = value; }
		}

		public Color BorderColor { get; set; }
		public int BorderWidth { get; set; }
		public GradientType BackGradientType { get; set; }
		public ChartHatchStyle BackHatchStyle { get; set; }
		public Color MarkerColor { get; set; }
		public MarkerStyle MarkerStyle { get; set; }
		public int MarkerSize { get; set; }
		public string ToolTip { get; set; }
		public string Label { get; set; }
		public bool ShowLabelAsValue { get; set; }
		public int FontAngle { get; set; }
		public string LabelFormat { get; set; }
		public Color FontColor { get; set; }
		public string CustomAttributes { get; set; }
		public Font Font { get; set; }
	}

	public class SeriesCollection : ChartElementCollection<Series>
	{
		internal SeriesCollection(Chart chart) : base(chart)
		{
		}
	}

	public class Series : DataPointAttributes
	{
		public Series()
		{
			this.Points = new DataPointCollection(this);
			this.SmartLabels = new SmartLabelsStyle();
			this.ShowInLegend = true;
			this.LabelFormat = string.Empty;
			this.CustomAttributes = string.Empty;
			this.ChartType = "Column";
			this.ChartArea = "Default";
		}

		/// <summary>Chart type name, e.g. "Column", "Line", "Pie".</summary>
		public string ChartType { get; set; }

		/// <summary>Name of the chart area that shows the series.</summary>
		public string ChartArea { get; set; }

		public DataPointCollection Points { get; private set; }
		public string LegendText { get; set; }
		public bool XValueIndexed { get; set; }
		public bool ShowInLegend { get; set; }
		public AxisType YAxisType { get; set; }
		public SmartLabelsStyle SmartLabels { get; private set; }

		internal bool IsPieLike()
		{
			return Array.IndexOf(new string[] { "Pie", "Doughnut", "Funnel", "Pyramid" }, this.ChartType) >= 0;
		}
	}

	public class SmartLabelsStyle
	{
		public bool Enabled { get; set; }
	}

	public class DataPointCollection : Collection<DataPoint>
	{
		private Series series;

		internal DataPointCollection(Series series)
		{
			this.series = series;
		}

		protected override void InsertItem(int index, DataPoint item)
		{
			item.series = this.series;
			base.InsertItem(index, item);
		}
	}

	public class DataPoint : DataPointAttributes
	{
		internal Series series;

		public DataPoint()
		{
			this.YValues = new double[1];
		}

		public double[] YValues { get; set; }
		public bool Empty { get; set; }

		/// <summary>The point's own colour, else the colour of its series.</summary>
		public override Color Color
		{
			get { return this.color.IsEmpty && this.series != null ? this.series.Color : this.color; }
			set { this.color = value; }
		}

		/// <summary>Sets the Y value from a cell value (a double, or null for an empty point).</summary>
		public void SetValueY(object value)
		{
			this.YValues[0] = value == null ? 0 : Convert.ToDouble(value, CultureInfo.InvariantCulture);
			this.Empty = value == null;
		}
	}
}
