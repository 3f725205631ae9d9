// Stand-in for the outside charting library (Dundas.Charting.WinControl): the chart control.
// Written from the callers only. It keeps the object model's state so that it can be read back; it does no rendering.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Dundas.Charting.WinControl
{
	/// <summary>
	/// Chart control. Layout assumed by HitTest (pixels): visible titles 16 high from y = 10; a legend 100 wide at the right when
	/// Legend.Enabled (entries 16 high from y = 10: the series shown in the legend, then Legend.CustomItems); the plot
	/// rectangle (GetPlotRectangle) from x = 40; below it one 20-high row per RowIndex of the custom labels of the first
	/// area's X axis. Point i of the k-th of m series of the first area covers X values [i + 0.5 + k/m, i + 0.5 + (k+1)/m).
	/// </summary>
	public class Chart : Control, ISupportInitialize
	{
		public delegate void CommandFiringEventHandler(object sender, CommandFiringArgs e);

		internal PolylineAnnotation placing;
		private bool placingPressed;
		private ToolTip toolTip;
		private string toolTipText = string.Empty;

		public Chart()
		{
			this.ChartAreas = new ChartAreaCollection(this);
			this.Series = new SeriesCollection(this);
			this.Titles = new TitleCollection(this);
			this.Legends = new LegendCollection(this);
			this.Annotations = new AnnotationCollection(this);
			this.Images = new NamedImagesCollection(this);
			this.UI = new ChartUI(this);
			this.Serializer = new ChartSerializer(this);
			this.BorderSkin = new BorderSkinAttributes();
			this.Palette = ChartColorPalette.Dundas;
			this.BackColor = Color.White;
		}

		public event CommandFiredEventHandler CommandFired;
		public event CommandFiringEventHandler CommandFiring;
		public event ToolTipEventHandler GetToolTipText;
		public event AnnotationPlacedEventHandler AnnotationPlaced;

		public ChartAreaCollection ChartAreas { get; private set; }
		public SeriesCollection Series { get; private set; }
		public TitleCollection Titles { get; private set; }
		public LegendCollection Legends { get; private set; }
		public AnnotationCollection Annotations { get; private set; }
		public NamedImagesCollection Images { get; private set; }
		public ChartUI UI { get; set; }
		public ChartSerializer Serializer { get; private set; }
		public BorderSkinAttributes BorderSkin { get; private set; }
		public ChartColorPalette Palette { get; set; }
		public bool SuppressExceptions { get; set; }
		public ChartDashStyle BorderStyle { get; set; }
		public int BorderWidth { get; set; }
		public Color BorderColor { get; set; }

		/// <summary>Colours used instead of the palette; no caller sets any.</summary>
		public Color[] PaletteCustomColors
		{
			get { return new Color[0]; }
		}

		/// <summary>The legend named "Default" (else the first one; one is added when there is none).</summary>
		public Legend Legend
		{
			get
			{
				Legend legend = this.Legends["Default"] ?? (this.Legends.Count > 0 ? this.Legends[0] : null);
				if (legend == null)
				{
					legend = new Legend();
					legend.Name = "Default";
					this.Legends.Add(legend);
				}
				return legend;
			}
		}

		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}

		/// <summary>Gives palette colours to the series without a colour and to the points of pie-like series without one.</summary>
		public void ApplyPaletteColors()
		{
			Color[] colors = Dundas.Charting.WinControl.Utilities.ChartPaletteColors.GetPaletteColors(this.Palette);
			for (int i = 0; i < this.Series.Count; i++)
			{
				Series s = this.Series[i];
				if (s.color.IsEmpty)
				{
					s.color = colors[i % colors.Length];
				}
				for (int j = 0; s.IsPieLike() && j < s.Points.Count; j++)
				{
					if (s.Points[j].color.IsEmpty)
					{
						s.Points[j].color = colors[j % colors.Length];
					}
				}
			}
		}

		public void ResetAutoValues()
		{
		}

		/// <summary>Writes a blank Width x Height bitmap filled with BackColor (as BMP whatever the format).</summary>
		public void SaveAsImage(Stream imageStream, ChartImageFormat format)
		{
			using (Bitmap bitmap = new Bitmap(Math.Max(1, this.Width), Math.Max(1, this.Height)))
			{
				using (Graphics g = Graphics.FromImage(bitmap))
				{
					g.Clear(this.BackColor);
				}
				bitmap.Save(imageStream, System.Drawing.Imaging.ImageFormat.Bmp);
			}
			imageStream.Position = 0;
		}

		/// <summary>The element at a location of the control (see the layout above); never null.</summary>
		public HitTestResult HitTest(int x, int y)
		{
			if (this.Legend.Enabled && x >= this.Width - 100)
			{
				List<object> entries = this.GetLegendEntries();
				int i = (y - 10) / 16;
				return y >= 10 && i < entries.Count ? new HitTestResult(ChartElementType.LegendItem, entries[i], entries[i] as Series, null)
					: new HitTestResult(ChartElementType.LegendArea, null, null, null);
			}
			if (this.ChartAreas.Count > 0)
			{
				ChartArea area = this.ChartAreas[0];
				Rectangle plot = this.GetPlotRectangle();
				if (x < plot.Left && y >= plot.Top && y <= plot.Bottom)
				{
					return new HitTestResult(ChartElementType.AxisLabels, null, null, area.AxisY);
				}
				double v = area.AxisX.PixelPositionToValue(x);
				if (x >= plot.Left && x <= plot.Right && y > plot.Bottom)
				{
					foreach (CustomLabel label in area.AxisX.CustomLabels)
					{
						if (label.RowIndex == (y - plot.Bottom - 1) / 20 && label.From <= v && v <= label.To)
						{
							bool image = label.Image.Length > 0 && x < Math.Max(plot.Left, area.AxisX.ValueToPixel(label.From, plot)) + 16;
							return new HitTestResult(image ? ChartElementType.AxisLabelImage : ChartElementType.AxisLabels, label, null, area.AxisX);
						}
					}
				}
				else if (plot.Contains(x, y))
				{
					List<Series> series = area.GetSeries();
					int i = (int)Math.Floor(v - 0.5);
					if (series.Count > 0 && i >= 0)
					{
						Series s = series[Math.Min(series.Count - 1, (int)Math.Floor((v - 0.5 - i) * series.Count))];
						if (i < s.Points.Count)
						{
							return new HitTestResult(ChartElementType.DataPoint, s.Points[i], s, null);
						}
					}
					return new HitTestResult(ChartElementType.PlottingArea, null, null, null);
				}
			}
			return new HitTestResult(ChartElementType.Nothing, null, null, null);
		}

		/// <summary>The plotting rectangle of the first chart area.</summary>
		internal Rectangle GetPlotRectangle()
		{
			int rows = 0, top = 10;
			foreach (CustomLabel label in this.ChartAreas.Count > 0 ? this.ChartAreas[0].AxisX.CustomLabels : new CustomLabelsCollection())
			{
				rows = Math.Max(rows, label.RowIndex + 1);
			}
			foreach (Title t in this.Titles)
			{
				top += t.Visible ? 16 : 0;
			}
			int right = this.Width - 10 - (this.Legend.Enabled ? 100 : 0);
			return Rectangle.FromLTRB(40, top, Math.Max(41, right), Math.Max(top + 1, this.Height - 10 - 20 * rows));
		}

		private List<object> GetLegendEntries()
		{
			List<object> entries = new List<object>();
			foreach (Series s in this.Series)
			{
				if (s.ShowInLegend)
				{
					entries.Add(s);
				}
			}
			foreach (LegendItem item in this.Legend.CustomItems)
			{
				entries.Add(item);
			}
			return entries;
		}

		internal void RaiseCommandFiring(CommandFiringArgs e)
		{
			if (this.CommandFiring != null)
			{
				this.CommandFiring(this, e);
			}
		}

		internal void RaiseCommandFired(CommandFiredArgs e)
		{
			if (this.CommandFired != null)
			{
				this.CommandFired(this, e);
			}
		}

		internal void RaiseAnnotationPlaced(Annotation annotation)
		{
			this.Invalidate();
			if (this.AnnotationPlaced != null)
			{
				this.AnnotationPlaced(annotation, EventArgs.Empty);
			}
		}

		/// <summary>Built-in actions: chart type and palette sub-commands, legend toggle.</summary>
		internal void RunCommand(Command command)
		{
			string name = command.CommandType.ToString();
			bool chartType = name.StartsWith("SelectChartType") && command.CommandType != ChartCommandType.SelectChartType;
			if (chartType || name.StartsWith("SelectPalette_"))
			{
				// A new palette recolours everything; a new chart type recolours the points.
				foreach (Series s in this.Series)
				{
					s.ChartType = chartType ? name.Substring(15) : s.ChartType;
					s.color = chartType ? s.color : Color.Empty;
					foreach (DataPoint p in s.Points)
					{
						p.color = Color.Empty;
					}
				}
				this.Palette = chartType ? this.Palette : (ChartColorPalette)Enum.Parse(typeof(ChartColorPalette), name.Substring(14));
				this.ApplyPaletteColors();
			}
			else if (command.CommandType == ChartCommandType.ToggleLegend)
			{
				this.Legend.Enabled = command.Toggled;
			}
			this.Invalidate();
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			this.placingPressed = this.placing != null && e.Button == MouseButtons.Left;
			if (e.Button == MouseButtons.Right)
			{
				HitTestResult hit = this.HitTest(e.X, e.Y);
				ChartElementType type = hit.ChartElementType;
				ContextElementType element = type == ChartElementType.DataPoint ? ContextElementType.DataPoint | ContextElementType.Series
					: type == ChartElementType.LegendItem ? ContextElementType.Series
					: type == ChartElementType.AxisLabels || type == ChartElementType.AxisLabelImage ? ContextElementType.AxisLabels
					: type == ChartElementType.PlottingArea ? ContextElementType.PlottingArea | ContextElementType.ChartArea
					: ContextElementType.NoElement;
				ContextMenuStrip menu = Command.CreateMenu(this.UI.ContextMenu.Items.GetCommands(), element, hit);
				if (menu.Items.Count > 0)
				{
					menu.Show(this, e.Location);
				}
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			HitTestResult hit = this.HitTest(e.X, e.Y);
			DataPoint point = hit.Object as DataPoint;
			ToolTipEventArgs args = new ToolTipEventArgs(hit, point != null && point.ToolTip != null ? point.ToolTip : string.Empty);
			if (this.GetToolTipText != null)
			{
				this.GetToolTipText(this, args);
			}
			if (args.Text != this.toolTipText)
			{
				this.toolTipText = args.Text;
				this.toolTip = this.toolTip ?? new ToolTip();
				this.toolTip.SetToolTip(this, this.toolTipText);
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (this.placing != null && e.Button == MouseButtons.Left && this.placingPressed)
			{
				this.placingPressed = false;
				this.placing.EndPlacement();
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.toolTip != null)
			{
				this.toolTip.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
