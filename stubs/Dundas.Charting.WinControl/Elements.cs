// Stand-in for the outside charting library (Dundas.Charting.WinControl): titles, legends, annotations, images,
// hit-test results and event arguments. Written from the callers only; it keeps state; no real rendering.
using System;
using System.Collections.ObjectModel;
using System.Drawing;

namespace Dundas.Charting.WinControl
{
	public class TitleCollection : ChartElementCollection<Title>
	{
		internal TitleCollection(Chart chart) : base(chart)
		{
		}

		public Title Add(string text)
		{
			return this.Add(text, Docking.Top);
		}

		public Title Add(string text, Docking docking)
		{
			Title title = new Title(text, docking);
			this.Add(title);
			return title;
		}
	}

	public class Title : ChartNamedElement
	{
		public Title(string text, Docking docking)
		{
			this.Text = text;
			this.Docking = docking;
			this.Visible = true;
			this.DockToChartArea = string.Empty;
			this.Font = new Font(FontFamily.GenericSansSerif, 8f);
		}

		public string Text { get; set; }
		public bool Visible { get; set; }
		public Docking Docking { get; set; }
		public string DockToChartArea { get; set; }
		public bool DockInsideChartArea { get; set; }
		public Font Font { get; set; }
	}

	public class LegendCollection : ChartElementCollection<Legend>
	{
		internal LegendCollection(Chart chart) : base(chart)
		{
		}
	}

	public class Legend : ChartNamedElement
	{
		public Legend()
		{
			this.Enabled = true;
			this.CustomItems = new LegendItemsCollection();
		}

		public bool Enabled { get; set; }
		public LegendItemsCollection CustomItems { get; private set; }
	}

	public class LegendItemsCollection : Collection<LegendItem>
	{
	}

	public class LegendItem
	{
		/// <summary>
		/// This stub ignores the image argument, so the item keeps no image. The charting library's
		/// constructor also stores it as the item's Image.
		/// </summary>
		public LegendItem(string name, Color color, string image)
		{
			this.Name = name;
			this.Color = color;
		}

		public string Name { get; set; }
		public Color Color { get; set; }
		public MarkerStyle MarkerStyle { get; set; }
	}

	public class AnnotationCollection : ChartElementCollection<Annotation>
	{
		internal AnnotationCollection(Chart chart) : base(chart)
		{
		}
	}

	public abstract class Annotation : ChartNamedElement
	{
		public bool Selected { get; set; }
		public string ToolTip { get; set; }
		public bool AllowAnchorMoving { get; set; }
		public bool AllowMoving { get; set; }
		public bool AllowResizing { get; set; }
		public bool AllowSelecting { get; set; }
		public bool AllowTextEditing { get; set; }
		public double AnchorOffsetY { get; set; }
		public DataPoint AnchorDataPoint { get; set; }
	}

	public class ImageAnnotation : Annotation
	{
		/// <summary>Name of an entry in Chart.Images.</summary>
		public string Image { get; set; }
	}

	/// <summary>A line drawn with the mouse: between BeginPlacement and the next left-button release (or EndPlacement).</summary>
	public class PolylineAnnotation : Annotation
	{
		public Color LineColor { get; set; }
		public int LineWidth { get; set; }
		public int ShadowOffset { get; set; }
		public bool FreeDrawPlacement { get; set; }

		public void BeginPlacement()
		{
			if (this.chart != null)
			{
				this.chart.placing = this;
			}
		}

		/// <summary>Ends a placement in progress and raises the chart's AnnotationPlaced.</summary>
		public void EndPlacement()
		{
			if (this.chart != null && this.chart.placing == this)
			{
				this.chart.placing = null;
				this.chart.RaiseAnnotationPlaced(this);
			}
		}
	}

	public class NamedImagesCollection : ChartElementCollection<NamedImage>
	{
		internal NamedImagesCollection(Chart chart) : base(chart)
		{
		}

		public void Add(string name, Image image)
		{
			NamedImage namedImage = new NamedImage();
			namedImage.Name = name;
			namedImage.Image = image;
			this.Add(namedImage);
		}
	}

	public class NamedImage : ChartNamedElement
	{
		public Image Image { get; set; }
	}

	public class BorderSkinAttributes
	{
		public BorderSkinAttributes()
		{
			this.PageColor = Color.White;
		}

		public Color PageColor { get; set; }
		public BorderSkinStyle SkinStyle { get; set; }
		public Color FrameBorderColor { get; set; }
		public ChartDashStyle FrameBorderStyle { get; set; }
		public int FrameBorderWidth { get; set; }
	}

	/// <summary>What is at a location of the chart (see Chart.HitTest).</summary>
	public class HitTestResult
	{
		internal HitTestResult(ChartElementType type, object obj, Series series, Axis axis)
		{
			this.ChartElementType = type;
			this.Object = obj;
			this.Series = series;
			this.Axis = axis;
		}

		public ChartElementType ChartElementType { get; private set; }

		/// <summary>The DataPoint, CustomLabel, Series or LegendItem hit, or null.</summary>
		public object Object { get; private set; }
		public Series Series { get; private set; }
		public Axis Axis { get; private set; }
	}

	public delegate void CommandFiredEventHandler(object sender, CommandFiredArgs e);
	public delegate void ToolTipEventHandler(object sender, ToolTipEventArgs e);
	public delegate void AnnotationPlacedEventHandler(object sender, EventArgs e);

	public class CommandFiredArgs : EventArgs
	{
		internal CommandFiredArgs(Command command, object context)
		{
			this.Command = command;
			this.Context = context;
		}

		public Command Command { get; private set; }
		public object Context { get; private set; }
	}

	public class CommandFiringArgs : CommandFiredArgs
	{
		internal bool aborted;

		internal CommandFiringArgs(Command command, object context) : base(command, context)
		{
		}

		/// <summary>Skips the command's own action and the CommandFired event.</summary>
		public void Abort()
		{
			this.aborted = true;
		}
	}

	public class ToolTipEventArgs : EventArgs
	{
		internal ToolTipEventArgs(HitTestResult result, string text)
		{
			this.HitTestResult = result;
			this.Text = text;
		}

		public HitTestResult HitTestResult { get; private set; }
		public string Text { get; set; }
	}
}
