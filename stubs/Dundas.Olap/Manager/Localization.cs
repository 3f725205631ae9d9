// Stands in for the outside Dundas.Olap.Manager library (written from its callers).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;

namespace Dundas.Olap.Manager
{
	/// <summary>A control whose texts the LocalizationManager saves and loads.</summary>
	public interface ILocalizableControl
	{
		LocalizationParams Parameters { get; }
		void SaveLocalization(XmlElement dialogs);
		void OnLocalized(object sender, EventArgs e);
	}

	/// <summary>An original text (Value) and its localized text (Text).</summary>
	public class LocalizationInfo
	{
		public LocalizationInfo(string value, string text)
		{
			Value = value;
			Text = text;
		}

		public string Value { get; private set; }
		public string Text { get; private set; }
		public override string ToString() { return Text; }
	}

	/// <summary>
	/// Which texts of a control are saved: Text and ToolTipText of the control and its named children, plus
	/// ClassPropertyHash[type], minus ExcludePropertyHash[type]; subtrees of ExcludeTypes are skipped.
	/// </summary>
	public class LocalizationParams
	{
		public Dictionary<Type, ArrayList> ClassPropertyHash = new Dictionary<Type, ArrayList>();
		public Dictionary<Type, ArrayList> ExcludePropertyHash = new Dictionary<Type, ArrayList>();
		public List<Type> ControlClassNames = new List<Type>();
		public List<Type> SerializableTypes = new List<Type>();
		public List<Type> ExcludeTypes = new List<Type>();
	}

	/// <summary>
	/// Saves the texts of the registered controls to XML and applies loaded texts. Format:
	/// &lt;Localization&gt;&lt;Control Type="OlapGrid"&gt;&lt;Dialog Type="OlapGrid"&gt;
	/// &lt;Text Path="child/grandchild" Property="Text"&gt;text&lt;/Text&gt; &lt;Item Value="original"&gt;text&lt;/Item&gt;
	/// &lt;/Dialog&gt;...&lt;/Control&gt;...&lt;/Localization&gt;. Path "" is the control itself; Item entries are the
	/// control's public Items list (List&lt;LocalizationInfo&gt;), which its OnLocalized applies to its menus.
	/// </summary>
	public class LocalizationManager
	{
		List<ILocalizableControl> controls = new List<ILocalizableControl>();
		XmlDocument document;
		ILocalizableControl saving;
		bool enabled;
		string cultureXmlPath = string.Empty;

		/// <summary>Turns on the texts of the culture file: once enabled with a path, the file is loaded as LoadLocalization does.</summary>
		public bool Enabled
		{
			get { return enabled; }
			set { enabled = value; LoadCultureXml(); }
		}

		/// <summary>The culture file: a document saved by SaveLocalization (and edited).</summary>
		public string CultureXmlPath
		{
			get { return cultureXmlPath; }
			set { cultureXmlPath = value ?? string.Empty; LoadCultureXml(); }
		}

		void LoadCultureXml()
		{
			if (enabled && cultureXmlPath.Length > 0)
			{
				XmlDocument doc = new XmlDocument();
				doc.Load(cultureXmlPath);
				LoadLocalization(doc);
			}
		}

		/// <summary>Adds the control; when texts are loaded it gets them at once.</summary>
		public void RegisterLocalizableControl(ILocalizableControl control)
		{
			if (!controls.Contains(control))
			{
				controls.Add(control);
			}
			if (document != null)
			{
				Apply(control);
			}
		}

		/// <summary>Saves the texts of all registered controls.</summary>
		public XmlDocument SaveLocalization()
		{
			XmlDocument doc = new XmlDocument();
			doc.AppendChild(doc.CreateElement("Localization"));
			foreach (ILocalizableControl control in controls)
			{
				XmlElement element = doc.CreateElement("Control");
				element.SetAttribute("Type", control.GetType().Name);
				doc.DocumentElement.AppendChild(element);
				saving = control;
				control.SaveLocalization(element);
			}
			saving = null;
			return doc;
		}

		/// <summary>Applies the texts of a document made by SaveLocalization to every registered control.</summary>
		public void LoadLocalization(XmlDocument doc)
		{
			document = doc;
			foreach (ILocalizableControl control in controls)
			{
				Apply(control);
			}
		}

		void Apply(ILocalizableControl control)
		{
			LoadControl((Control)control);
			control.OnLocalized(this, EventArgs.Empty);
		}

		/// <summary>Writes a Dialog element with the texts of the control (by the Parameters of the control being saved;
		/// called from ILocalizableControl.SaveLocalization).</summary>
		public void SaveControl(XmlElement parent, Control control)
		{
			XmlElement dialog = parent.OwnerDocument.CreateElement("Dialog");
			dialog.SetAttribute("Type", control.GetType().Name);
			parent.AppendChild(dialog);
			SaveTexts(dialog, control, string.Empty, saving.Parameters);
			List<LocalizationInfo> items = GetItems(control);
			if (items != null)
			{
				foreach (LocalizationInfo info in items)
				{
					XmlElement item = parent.OwnerDocument.CreateElement("Item");
					item.SetAttribute("Value", info.Value);
					item.InnerText = info.Text;
					dialog.AppendChild(item);
				}
			}
		}

		/// <summary>Applies the first loaded Dialog saved for the control's type: Text entries by path, Item entries to Items.</summary>
		public void LoadControl<T>(T control) where T : Control
		{
			XmlNode dialog = document == null ? null : document.SelectSingleNode("//Dialog[@Type='" + control.GetType().Name + "']");
			if (dialog == null)
			{
				return;
			}
			List<LocalizationInfo> items = GetItems(control);
			foreach (XmlElement entry in dialog.SelectNodes("*"))
			{
				if (entry.Name == "Item")
				{
					int index = items.FindIndex(delegate(LocalizationInfo info) { return info.Value == entry.GetAttribute("Value"); });
					if (index >= 0)
					{
						items[index] = new LocalizationInfo(entry.GetAttribute("Value"), entry.InnerText);
					}
					continue;
				}
				Control target = control;
				foreach (string name in entry.GetAttribute("Path").Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
				{
					target = target == null ? null : target.Controls[name];
				}
				if (target != null)
				{
					target.GetType().GetProperty(entry.GetAttribute("Property"), typeof(string)).SetValue(target, entry.InnerText, null);
				}
			}
		}

		static void SaveTexts(XmlElement dialog, Control control, string path, LocalizationParams parameters)
		{
			if (parameters.ExcludeTypes.Exists(delegate(Type type) { return type.IsInstanceOfType(control); }))
			{
				return;
			}
			List<string> names = new List<string>();
			// Text of input controls is data, not a label.
			if (!(control is TextBoxBase || control is ListControl || control is UpDownBase))
			{
				names.Add("Text");
			}
			names.Add("ToolTipText");
			foreach (KeyValuePair<Type, ArrayList> pair in parameters.ClassPropertyHash)
			{
				if (pair.Key.IsInstanceOfType(control))
				{
					names.AddRange((string[])pair.Value.ToArray(typeof(string)));
				}
			}
			foreach (KeyValuePair<Type, ArrayList> pair in parameters.ExcludePropertyHash)
			{
				if (pair.Key.IsInstanceOfType(control))
				{
					names.RemoveAll(pair.Value.Contains);
				}
			}
			foreach (string name in names)
			{
				System.Reflection.PropertyInfo property = control.GetType().GetProperty(name, typeof(string));
				string text = property == null ? null : (string)property.GetValue(control, null);
				if (!string.IsNullOrEmpty(text))
				{
					XmlElement entry = dialog.OwnerDocument.CreateElement("Text");
					entry.SetAttribute("Path", path);
					entry.SetAttribute("Property", name);
					entry.InnerText = text;
					dialog.AppendChild(entry);
				}
			}
			foreach (Control child in control.Controls)
			{
				if (child.Name.Length > 0)
				{
					SaveTexts(dialog, child, path.Length == 0 ? child.Name : path + "/" + child.Name, parameters);
				}
			}
		}

		static List<LocalizationInfo> GetItems(Control control)
		{
			System.Reflection.PropertyInfo property = control.GetType().GetProperty("Items", typeof(List<LocalizationInfo>));
			return property == null ? null : (List<LocalizationInfo>)property.GetValue(control, null);
		}
	}
}
