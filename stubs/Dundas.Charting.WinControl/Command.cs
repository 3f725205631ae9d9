// Stand-in for the outside charting library (Dundas.Charting.WinControl): the chart's user interface commands.
// Written from the callers only; it keeps state and runs the plain command actions; no real rendering.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;

namespace Dundas.Charting.WinControl
{
	/// <summary>User interface of a chart: its commands, context menu, toolbar and localization.</summary>
	public class ChartUI
	{
		internal ChartUI(Chart chart)
		{
			this.Commands = new CommandCollection(chart, null);
			this.ContextMenu = new ContextMenuAttributes();
			this.Toolbar = new ToolbarAttributes();
			this.LocalizationManager = new ChartLocalizationManager(this);
			Command selectChartType = null, selectPalette = null;
			foreach (ChartCommandType type in Enum.GetValues(typeof(ChartCommandType)))
			{
				if (type == ChartCommandType.Custom)
				{
					continue;
				}
				Command command = new Command(type);
				string name = type.ToString();
				if (name.StartsWith("SelectChartType") && type != ChartCommandType.SelectChartType)
				{
					selectChartType.SubCommands.Add(command);
				}
				else if (name.StartsWith("SelectPalette_"))
				{
					selectPalette.SubCommands.Add(command);
				}
				else
				{
					this.Commands.Add(command);
				}
				selectChartType = type == ChartCommandType.SelectChartType ? command : selectChartType;
				selectPalette = type == ChartCommandType.SelectPalette ? command : selectPalette;
			}
			this.Commands.FindCommand(ChartCommandType.ToggleLegend).ToggleStyle = ToggleStyle.CheckBox;
			this.Commands.FindCommand(ChartCommandType.ToggleLegend).Toggled = true;
			foreach (ChartCommandType type in new ChartCommandType[] { ChartCommandType.SaveImage, ChartCommandType.Copy,
				ChartCommandType.Print, ChartCommandType.PrintPreview, ChartCommandType.Separator, ChartCommandType.SelectChartType,
				ChartCommandType.SelectPalette, ChartCommandType.ToggleLegend, ChartCommandType.InsertAnnotation,
				ChartCommandType.Properties, ChartCommandType.VerticalSeparator2 })
			{
				this.Toolbar.Items.Add(this.Commands.FindCommand(type));
			}
		}

		public CommandCollection Commands { get; private set; }
		public ContextMenuAttributes ContextMenu { get; private set; }
		public ToolbarAttributes Toolbar { get; private set; }
		public ChartLocalizationManager LocalizationManager { get; private set; }
	}

	/// <summary>Commands of a chart or sub-commands of a command. FindCommand searches sub-commands too.</summary>
	public class CommandCollection : Collection<Command>
	{
		private Chart chart;
		private Command parent;

		internal CommandCollection(Chart chart, Command parent)
		{
			this.chart = chart;
			this.parent = parent;
		}

		public Command FindCommand(ChartCommandType commandType)
		{
			return this.Find(delegate(Command c) { return c.CommandType == commandType; });
		}

		public Command FindCommand(int commandId)
		{
			return this.Find(delegate(Command c) { return c.CommandID == commandId; });
		}

		public Command FindCommand(string name)
		{
			return this.Find(delegate(Command c) { return c.Name == name; });
		}

		private Command Find(Predicate<Command> match)
		{
			foreach (Command c in this)
			{
				Command found = match(c) ? c : c.SubCommands.Find(match);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		protected override void InsertItem(int index, Command item)
		{
			item.chart = this.chart;
			item.parent = this.parent;
			base.InsertItem(index, item);
		}
	}

	/// <summary>
	/// A command. Execute raises the chart's CommandFiring, then (unless aborted) flips Toggled of a toggle command,
	/// runs the built-in action (chart type, palette, legend) and raises CommandFired.
	/// </summary>
	public class Command
	{
		internal Chart chart;
		internal Command parent;
		private ChartCommandType commandType;
		private Image image;

		public Command()
		{
			this.SubCommands = new CommandCollection(null, this);
			this.Text = string.Empty;
			this.Description = string.Empty;
			this.Image = string.Empty;
			this.Parameters = string.Empty;
			this.Visible = true;
			this.Enabled = true;
		}

		internal Command(ChartCommandType type) : this()
		{
			this.commandType = type;
			this.CommandID = 1000 + (int)type;
			this.Text = Regex.Replace(Regex.Replace(type.ToString(), "^Select(ChartType|Palette_)(?=.)", ""), "(\\B[A-Z])", " $1");
			this.Description = this.Text;
		}

		public int CommandID { get; set; }

		public ChartCommandType CommandType
		{
			get { return this.commandType; }
		}

		/// <summary>Name of the ChartCommandType for a built-in command, "Command" + CommandID otherwise.</summary>
		public string Name
		{
			get { return this.commandType == ChartCommandType.Custom ? "Command" + this.CommandID : this.commandType.ToString(); }
		}

		public string Text { get; set; }
		public string Description { get; set; }

		/// <summary>Name of an entry in the chart's Images.</summary>
		public string Image { get; set; }
		public Color ImageTranspColor { get; set; }
		public ContextElementType SupportedElements { get; set; }
		public ToggleStyle ToggleStyle { get; set; }
		public CommandCollection SubCommands { get; private set; }
		public bool Visible { get; set; }
		public bool Enabled { get; set; }
		public bool Toggled { get; set; }
		public string Parameters { get; set; }
		public CommandPopupStyle PopupStyle { get; set; }

		internal Chart Chart
		{
			get { return this.chart != null || this.parent == null ? this.chart : this.parent.Chart; }
		}

		/// <summary>
		/// Empty in this stub, so no default is recorded, unlike the library, whose method makes
		/// the given command the default sub-command.
		/// </summary>
		public void SetDefaultSubCommand(Command command)
		{
		}

		public bool IsEnabled()
		{
			return this.Enabled;
		}

		public bool IsToggled()
		{
			return this.Toggled;
		}

		/// <summary>The named image of the chart; for a built-in command without one, a small generated icon.</summary>
		public Image GetImage()
		{
			Chart chart = this.Chart;
			int index = chart == null ? -1 : chart.Images.GetIndex(this.Image);
			if (index >= 0 || this.commandType == ChartCommandType.Custom)
			{
				return index >= 0 ? chart.Images[index].Image : null;
			}
			if (this.image == null)
			{
				string name = this.commandType.ToString();
				Color[] colors = Dundas.Charting.WinControl.Utilities.ChartPaletteColors.GetPaletteColors(name.StartsWith("SelectPalette_")
					? (ChartColorPalette)Enum.Parse(typeof(ChartColorPalette), name.Substring(14)) : ChartColorPalette.None);
				Bitmap bitmap = new Bitmap(16, 16);
				using (Graphics g = Graphics.FromImage(bitmap))
				{
					for (int i = 0; i < 4; i++)
					{
						using (Brush brush = new SolidBrush(colors[i]))
						{
							g.FillRectangle(brush, 1 + i * 3, 15 - (i + 2) * 3, 3, (i + 2) * 3);
						}
					}
				}
				this.image = bitmap;
			}
			return this.image;
		}

		public void Execute(object context, string parameters)
		{
			Chart chart = this.Chart;
			CommandFiringArgs firing = new CommandFiringArgs(this, context);
			if (chart != null)
			{
				chart.RaiseCommandFiring(firing);
			}
			if (firing.aborted)
			{
				return;
			}
			if (this.ToggleStyle != ToggleStyle.None)
			{
				this.Toggled = !this.Toggled;
			}
			if (chart != null)
			{
				chart.RunCommand(this);
				chart.RaiseCommandFired(new CommandFiredArgs(this, context));
			}
		}

		/// <summary>Shows the sub-commands as a menu; picking one executes it.</summary>
		public void Popup(Control control, Point point)
		{
			CreateMenu(this.SubCommands, 0, null).Show(control, point);
		}

		/// <summary>Menu of the visible commands that support the given elements (0: all); separators are merged.</summary>
		internal static ContextMenuStrip CreateMenu(IEnumerable<Command> commands, ContextElementType elements, object context)
		{
			ContextMenuStrip menu = new ContextMenuStrip();
			foreach (Command c in commands)
			{
				bool separator = c.CommandType == ChartCommandType.Separator || c.CommandType == ChartCommandType.VerticalSeparator2;
				if (separator && menu.Items.Count > 0 && !(menu.Items[menu.Items.Count - 1] is ToolStripSeparator))
				{
					menu.Items.Add(new ToolStripSeparator());
				}
				if (!separator && c.Visible && (elements == 0 || (c.SupportedElements & elements) != 0))
				{
					Command command = c;
					ToolStripMenuItem item = new ToolStripMenuItem(c.Text, c.GetImage(), delegate { command.Execute(context, command.Parameters); });
					item.Enabled = c.Enabled;
					item.Checked = c.Toggled;
					menu.Items.Add(item);
				}
			}
			if (menu.Items.Count > 0 && menu.Items[menu.Items.Count - 1] is ToolStripSeparator)
			{
				menu.Items.RemoveAt(menu.Items.Count - 1);
			}
			return menu;
		}
	}

	public class CommandUIItem
	{
		public CommandUIItem(Command command)
		{
			this.Command = command;
		}

		public Command Command { get; private set; }
	}

	public class CommandUIItemsCollection : Collection<CommandUIItem>
	{
		public CommandUIItem Add(Command command)
		{
			CommandUIItem item = new CommandUIItem(command);
			this.Add(item);
			return item;
		}

		public CommandUIItem Insert(int index, Command command)
		{
			CommandUIItem item = new CommandUIItem(command);
			this.Insert(index, item);
			return item;
		}

		internal IEnumerable<Command> GetCommands()
		{
			foreach (CommandUIItem item in this)
			{
				yield return item.Command;
			}
		}
	}

	/// <summary>Context menu shown on a right click: the items whose SupportedElements match the element clicked.</summary>
	public class ContextMenuAttributes
	{
		public ContextMenuAttributes()
		{
			this.Items = new CommandUIItemsCollection();
		}

		public CommandUIItemsCollection Items { get; private set; }
	}

	/// <summary>The chart's own toolbar; disabled by default and not drawn.</summary>
	public class ToolbarAttributes
	{
		public ToolbarAttributes()
		{
			this.Items = new CommandUIItemsCollection();
		}

		public CommandUIItemsCollection Items { get; private set; }
		public bool Enabled { get; set; }
	}

	/// <summary>
	/// Texts of the commands: SaveXml writes them as &lt;ChartCommand Name Text Description/&gt; elements.
	/// The stand-in keeps CultureXmlPath and Enabled as the chart hands them on; it loads no texts from the file.
	/// </summary>
	public class ChartLocalizationManager
	{
		private ChartUI ui;

		internal ChartLocalizationManager(ChartUI ui)
		{
			this.ui = ui;
		}

		public string CultureXmlPath { get; set; }
		public bool Enabled { get; set; }

		/// <summary>Writes the texts as UTF-16 XML (with a byte order mark) under a LocalizationData root.</summary>
		public void SaveXml(Stream stream)
		{
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Encoding = Encoding.Unicode;
			using (XmlWriter writer = XmlWriter.Create(stream, settings))
			{
				writer.WriteStartElement("LocalizationData");
				this.Write(writer, this.ui.Commands);
				writer.WriteEndElement();
			}
			MemoryStream memoryStream = stream as MemoryStream;
			if (memoryStream != null)
			{
				// GetBuffer() of the stream then holds the XML only.
				memoryStream.Capacity = (int)memoryStream.Length;
			}
		}

		private void Write(XmlWriter writer, CommandCollection commands)
		{
			foreach (Command c in commands)
			{
				writer.WriteStartElement("ChartCommand");
				writer.WriteAttributeString("Name", c.Name);
				writer.WriteAttributeString("Text", c.Text);
				writer.WriteAttributeString("Description", c.Description);
				writer.WriteEndElement();
				this.Write(writer, c.SubCommands);
			}
		}
	}
}
