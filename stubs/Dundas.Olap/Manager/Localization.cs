// Stands in for the outside Dundas.Olap.Manager library (written from its callers).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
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
		string value, text;

		public LocalizationInfo(string value, string text)
		{
			this.value = value;
			this.text = text;
		}

		public string Value { get { return value; } }
		public string Text { get { return text; } }
		public override string ToString() { return text; }
	}

	/// <summary>Which properties of which control types are localized (Type -> ArrayList of property names).</summary>
	public class LocalizationParams
	{
		public Dictionary<Type, ArrayList> ClassPropertyHash = new Dictionary<Type, ArrayList>();
		public Dictionary<Type, ArrayList> ExcludePropertyHash = new Dictionary<Type, ArrayList>();
		public List<Type> ControlClassNames = new List<Type>();
		public List<Type> SerializableTypes = new List<Type>();
		public List<Type> ExcludeTypes = new List<Type>();
	}

	/// <summary>
	/// Saves the texts of the registered controls to XML and applies texts loaded from XML. Format:
	/// &lt;Localization&gt;&lt;Control Type="OlapGrid"&gt;&lt;Dialog Type="OlapGrid"&gt;
	/// &lt;Text Path="child/grandchild" Property="Text"&gt;text&lt;/Text&gt; &lt;Item Value="original"&gt;text&lt;/Item&gt;
	/// &lt;/Dialog&gt;...&lt;/Control&gt;...&lt;/Localization&gt;. Path "" is the control itself; Item entries are the control's Items list.
	/// </summary>
	public class LocalizationManager
	{
		List<ILocalizableControl> controls = new List<ILocalizableControl>();
		XmlDocument document;
		ILocalizableControl saving;

		/// <summary>When true and CultureXmlPath is set, texts are loaded from that file on first need.</summary>
		public bool Enabled;
		public string CultureXmlPath = string.Empty;

		public void RegisterLocalizableControl(ILocalizableControl control)
		{
			controls.RemoveAll(IsDisposed);
			if (!controls.Contains(control))
			{
				controls.Add(control);
			}
			if (GetDocument() != null)
			{
				Apply(control);
			}
		}

		/// <summary>Saves the texts of all registered controls.</summary>
		public XmlDocument SaveLocalization()
		{
			XmlDocument doc = new XmlDocument();
			XmlElement root = doc.CreateElement("Localization");
			doc.AppendChild(root);
			foreach (ILocalizableControl control in controls.ToArray())
			{
				if (IsDisposed(control))
				{
					continue;
				}
				XmlElement element = doc.CreateElement("Control");
				element.SetAttribute("Type", control.GetType().Name);
				root.AppendChild(element);
				saving = control;
				try
				{
					control.SaveLocalization(element);
				}
				finally
				{
					saving = null;
				}
			}
			return doc;
		}

		/// <summary>Applies the texts of a document made by SaveLocalization to the registered controls, then calls their OnLocalized.</summary>
		public void LoadLocalization(XmlDocument doc)
		{
			if (doc.DocumentElement == null || doc.DocumentElement.Name != "Localization")
			{
				throw new XmlException("Not a localization document.");
			}
			document = doc;
			foreach (ILocalizableControl control in controls.ToArray())
			{
				if (!IsDisposed(control))
				{
					Apply(control);
				}
			}
		}

		/// <summary>Writes the texts of a control and its named children into a new Dialog element under parent.</summary>
		public void SaveControl(XmlElement parent, Control control)
		{
			XmlElement dialog = parent.OwnerDocument.CreateElement("Dialog");
			dialog.SetAttribute("Type", control.GetType().Name);
			parent.AppendChild(dialog);
			ILocalizableControl owner = saving != null ? saving : control as ILocalizableControl;
			SaveTexts(dialog, control, string.Empty, owner != null ? owner.Parameters : new LocalizationParams());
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

		/// <summary>Applies the loaded texts saved for this control's type.</summary>
		public void LoadControl<T>(T control) where T : Control
		{
			XmlDocument doc = GetDocument();
			if (doc != null)
			{
				foreach (XmlElement dialog in doc.GetElementsByTagName("Dialog"))
				{
					if (dialog.GetAttribute("Type") == control.GetType().Name)
					{
						ApplyDialog(dialog, control);
						break;
					}
				}
			}
		}

		XmlDocument GetDocument()
		{
			if (document == null && Enabled && !string.IsNullOrEmpty(CultureXmlPath))
			{
				XmlDocument doc = new XmlDocument();
				doc.Load(CultureXmlPath);
				document = doc;
			}
			return document;
		}

		void Apply(ILocalizableControl control)
		{
			string type = control.GetType().Name;
			foreach (XmlElement element in document.DocumentElement.ChildNodes.OfType<XmlElement>())
			{
				if (element.GetAttribute("Type") != type || !(control is Control))
				{
					continue;
				}
				foreach (XmlElement dialog in element.ChildNodes.OfType<XmlElement>())
				{
					if (dialog.Name == "Dialog" && dialog.GetAttribute("Type") == type)
					{
						ApplyDialog(dialog, (Control)control);
					}
				}
			}
			control.OnLocalized(this, EventArgs.Empty);
		}

		static void ApplyDialog(XmlElement dialog, Control root)
		{
			List<LocalizationInfo> items = GetItems(root);
			foreach (XmlElement entry in dialog.ChildNodes.OfType<XmlElement>())
			{
				if (entry.Name == "Text")
				{
					Control target = root;
					foreach (string name in entry.GetAttribute("Path").Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
					{
						target = target != null ? target.Controls[name] : null;
					}
					PropertyInfo property = target != null ? FindProperty(target.GetType(), entry.GetAttribute("Property"), typeof(string)) : null;
					if (property != null && property.CanWrite)
					{
						property.SetValue(target, entry.InnerText, null);
					}
				}
				else if (entry.Name == "Item" && items != null)
				{
					string value = entry.GetAttribute("Value");
					int index = items.FindIndex(delegate(LocalizationInfo info) { return info.Value == value; });
					if (index >= 0)
					{
						items[index] = new LocalizationInfo(value, entry.InnerText);
					}
				}
			}
		}

		static void SaveTexts(XmlElement dialog, Control control, string path, LocalizationParams parameters)
		{
			foreach (Type type in parameters.ExcludeTypes)
			{
				if (type.IsInstanceOfType(control))
				{
					return;
				}
			}
			List<string> names = new List<string>();
			// Text of input controls is data, not a label.
			if (!(control is TextBoxBase || control is ListControl || control is UpDownBase))
			{
				names.Add("Text");
			}
			foreach (KeyValuePair<Type, ArrayList> pair in parameters.ClassPropertyHash)
			{
				if (pair.Key.IsInstanceOfType(control))
				{
					foreach (string name in pair.Value)
					{
						names.Add(name);
					}
				}
			}
			foreach (KeyValuePair<Type, ArrayList> pair in parameters.ExcludePropertyHash)
			{
				if (pair.Key.IsInstanceOfType(control))
				{
					foreach (string name in pair.Value)
					{
						names.Remove(name);
					}
				}
			}
			foreach (string name in names)
			{
				PropertyInfo property = FindProperty(control.GetType(), name, typeof(string));
				string text = property != null && property.CanRead ? (string)property.GetValue(control, null) : null;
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
			PropertyInfo property = FindProperty(control.GetType(), "Items", typeof(List<LocalizationInfo>));
			return property != null ? (List<LocalizationInfo>)property.GetValue(control, null) : null;
		}

		// The most derived declaration (a "new" property hides the base one).
		static PropertyInfo FindProperty(Type type, string name, Type propertyType)
		{
			for (; type != null; type = type.BaseType)
			{
				PropertyInfo property = type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
				if (property != null)
				{
					return property.PropertyType == propertyType ? property : null;
				}
			}
			return null;
		}

		static bool IsDisposed(ILocalizableControl control)
		{
			return control is Control && ((Control)control).IsDisposed;
		}
	}
}
