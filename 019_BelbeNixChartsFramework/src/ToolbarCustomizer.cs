/*
 * Defines FavIcon, one toolbar favourite holding data to run, a display name, a short label and a
 * colour, plus FavIconCollection, a typed list of them. Icons are stored as strings: Serialize
 * turns one into pipe-separated key=value pairs, and Parse reads that format back while also
 * accepting older bare strings. LoadFromRegistry and SaveToRegistry move a whole group through
 * Registry.GetList and Registry.SaveList under a prefix from GetPrefix. They fill in defaults when
 * the indicators or templates list is empty and use an "[Empty]" marker so that an empty list can
 * be stored.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Collections;
using BelbeNix.Utils;
using DevComponents.DotNetBar;
using BelbeNix.Controls;
using Path = System.IO.Path;

namespace BelbeNix.ChartsFramework
{
	public class FavIcon
	{
		// The text/data to be executed
		private string _data;

		// The name of the indicator/template
		private string _name;

		// The text used for the toolbar button
		private string _label;

		// The colour used for the toolbar button
		private Color _color;

		// The group this icon belongs to
		private FavGroup _group;
	
		private static FavIcon _factoryDefaultTemplateIcon;

		/// <summary>
		/// Maps each group to the key prefix its list is stored under; any other value throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public static string GetPrefix(FavGroup group)
		{
			switch (group)
			{
				case FavGroup.Indicators:	return "FavInd";
				case FavGroup.Templates:	return "FavTemplate";
				case FavGroup.Workspaces:	return "FavWorkspace";
				default:
					throw new ArgumentOutOfRangeException("group");
			}
		}


		public FavGroup Group 
		{ 
			get { return _group; } 
			set 
			{ 
				_group = value;
			}
		}
		/// <summary>
		/// Data, Name and Label reject null through their setters, but fields never set stay null;
		/// Parse uses that to detect keys missing from its input.
		/// </summary>
		public string Data 
		{ 
			get { return _data; } 
			set 
			{ 
				if (null == value)
					throw new ArgumentNullException("value");

				_data = value; 
			} 
		}
		public string Name 
		{ 
			get { return _name; }
			set 
			{ 
				if (null == value)
					throw new ArgumentNullException("value");

				_name = value; 
			} 
		}
		public string Label 
		{ 
			get { return _label; }
			set 
			{ 
				if (null == value)
					throw new ArgumentNullException("value");

				_label = value; 
			} 
		}
		public Color Color 
		{ 
			get {return _color; }
			set {_color = value; }
		}

		/// <summary>
		/// Leaves data, name and label null for Parse to fill in and check.
		/// </summary>
		private FavIcon(FavGroup group)
		{
			_group	= group;
		}

		/// <summary>
		/// Colour defaults to blue and the label is derived from the name; data is not checked for
		/// null here.
		/// </summary>
		public FavIcon(FavGroup group, string data, string name)
		{			
			if (null == name)
				throw new ArgumentNullException("name");

			_group = group;
			_data  = data;
			_name  = name;
			_color = Color.Blue;

			MakeAbbrevLabel();
		}

		public FavIcon(FavGroup group, string data, string name, string label, Color color)
		{			
			if (null == name)
				throw new ArgumentNullException("name");
			if (null == label)
				throw new ArgumentNullException("label");

			_group = group;
			_data  = data;
			_name  = name;
			_label = label;
			_color = color;
		}

		public void MakeAbbrevLabel()
		{
			_label = MakeAbbrevLabel(_name);
		}

		/// <summary>
		/// Builds an upper-case label of at most three characters. A name without a space gives its
		/// first three letters, so "MACD" gives "MAC" and "Momentum" gives "MOM". Names with a
		/// space use StringTools.MakeTinyAcronym, cut to three characters, and "Parabolic SAR" is
		/// special-cased to "SAR".
		/// </summary>
		public static string MakeAbbrevLabel(string name)
		{
			if (name == "Parabolic SAR")
				return "SAR";
			
			if (-1 == name.IndexOf(" "))
				return name.Substring(0, Math.Min(3, name.Length)).ToUpper();
			
			string acronym = BelbeNix.Utils.StringTools.MakeTinyAcronym(name);
			if (acronym.Length > 3)
				acronym = acronym.Substring(0, 3);

			return acronym.ToUpper();
		}

		/// <summary>
		/// Adds the group to the serialized form; Parse reads a group key and lets it override its
		/// group argument.
		/// </summary>
		public override string ToString()
		{
			return Serialize() + "|group=" + _group.ToString();
		}

		/// <summary>
		/// Writes ver=2 followed by data, name, label and the colour as a signed ARGB integer. Each
		/// pipe inside a value is escaped as a backslash and pipe so that values cannot break the
		/// separator. Parse ignores the ver key, as it does any key it does not know.
		/// </summary>
		public string Serialize()
		{
			return String.Format("ver=2|data={0}|name={1}|label={2}|color={3}",
				_data.Replace("|", "\\|"),
				_name.Replace("|", "\\|"),
				_label.Replace("|", "\\|"),
				_color.ToArgb().ToString());
		}		

		/// <summary>
		/// Parses Serialize's output. For example, "ver=2|data=a\|b|name=X|color=-65536" gives data
		/// "a|b", name "X", red, and a label made from the name. A string with no pipe is the older
		/// form and becomes an indicator whose data and name are both the whole string. A pair
		/// without "=" or with an empty key, a bad colour, or a missing name throws
		/// FormatException; missing data falls back to the name.
		/// </summary>
		internal static FavIcon Parse(FavGroup group, string info)
		{
			if (info == null)
				throw new ArgumentNullException("info");

			if (info.Length == 0)
				throw new ArgumentException("Empty string not allowed", "info");

			if (-1 == info.IndexOf("|"))
			{	// Old backwards-compatible mode				
				return new FavIcon(FavGroup.Indicators, info, info);
			}

			const string placeholder = "\t";
			// Escaped pipes are swapped for a tab before splitting and restored in each value
			// afterwards, so they survive the split.
			string[] pairs = info.Replace("\\|", placeholder).Split('|');
			
			FavIcon item = new FavIcon(group);
			item.Color = Color.Blue;

			foreach (string pair in pairs)
			{
				int p = pair.IndexOf("=");
				if (p <= 0) throw new FormatException("Pair incorrectly formatted");

				string key = pair.Substring(0, p);
				string value = pair.Substring (p+1).Replace(placeholder, "|");

				switch (key)
				{
					case "group": item.Group = (FavGroup) Enum.Parse(typeof(FavGroup), value, true); break;
					case "data": item.Data = value; break;
					case "name": item.Name = value; break;
					case "label": item.Label = value; break;
					case "color": 
						try { item.Color = Color.FromArgb(int.Parse(value)); }
						catch (Exception e)
						{
							throw new FormatException("Color format incorrect", e);
						}
						break;
				}
			}

			if (item.Data == null)
				item.Data = item.Name;

			if (item.Name == null)
				throw new FormatException("Name was not specified in format");

			if (item.Label == null)
				item.MakeAbbrevLabel();

			return item;
		}

		/// <summary>
		/// A toolbar item whose Tag is a string has it parsed as an indicator and written back to
		/// the Tag, so later calls return that same object; a Tag that is neither a string nor a
		/// FavIcon gives null.
		/// </summary>
		public static FavIcon FromBaseItem(DevComponents.DotNetBar.BaseItem item)
		{
			// Hack to convert unconverted items
			if(item.Tag is string)
				item.Tag = Parse(FavGroup.Indicators, (string)item.Tag);

			return item.Tag as FavIcon;
		}

		/// <summary>
		/// Created on first access and shared after that; its data is an empty string.
		/// </summary>
		public static FavIcon FactoryDefaultTemplateIcon
		{
			get
			{
				if (null == _factoryDefaultTemplateIcon)
					_factoryDefaultTemplateIcon =  new FavIcon(FavGroup.Templates, "", "Factory Default Template", 
					"DEF", Color.Black);
				return _factoryDefaultTemplateIcon;
			}
		}

        /// <summary>
        /// Returns a new icon on each access, reading Preferences.DefaultTemplatePath at that time.
        /// </summary>
        public static FavIcon DefaultTemplateIcon
        {
            get
            {
                return new FavIcon(FavGroup.Templates, Preferences.DefaultTemplatePath, "Default Template",
                    "DEF", Color.Black);
            }
        }
    }

	public class FavIconCollection : CollectionBase
	{
		/// <summary>
		/// Reads the stored strings for a group and parses each into an icon, skipping entries that
		/// fail to parse. An empty indicators list is replaced by the built-in indicator names,
		/// which parse as bare strings. An empty templates list is replaced by the default
		/// templates found on disk, which are saved back and returned directly. Any other failure
		/// is rethrown as ApplicationException.
		/// </summary>
		public static FavIconCollection LoadFromRegistry(FavGroup group)
		{
			try
			{
				IList list = Registry.GetList(FavIcon.GetPrefix(group));

				// Use the defaults if the collection is empty
				if (list.Count == 0 && group == FavGroup.Indicators)
					list = new ArrayList(DefaultFavIndicators);
					
				// Use the defaults if the collection is empty
				if (list.Count == 0 && group == FavGroup.Templates)
				{
					FavIconCollection templates = DefaultFavTemplates();
					templates.SaveToRegistry(FavGroup.Templates);
					return templates;					
				}

				// Drops the marker SaveToRegistry writes for an empty list, so a saved empty list
				// loads as empty instead of falling back to defaults.
				if (list.Contains("[Empty]"))
					list.Remove("[Empty]");

				FavIconCollection collection = new FavIconCollection();
				
				foreach (string data in list)
				{
					try
					{
						collection.Add(FavIcon.Parse(group, data));
					}
					catch
					{ }					
				}

				return collection;
			}
			catch (Exception e)
			{			
				throw new ApplicationException("Could not load favorite toolbar icons", e);
			}
		}

		/// <summary>
		/// Builds template icons from the names array, using the abbreviation at the same index and
		/// red. Only names whose .bct file exists in the Templates folder under the startup path
		/// are included. The two arrays must stay the same length and order.
		/// </summary>
		private static FavIconCollection DefaultFavTemplates()
		{
            string[] names = new string[] { "Plain", "Inverse", "Berg Volatility Profit Taker", "Hull ActVest", "Weinstein Tripple Confirmation" };
			string[] abbreviations = new string[]{"PLA", "BL", "VPT", "HAV", "TC"};

			FavIconCollection list = new FavIconCollection();

			string templatesDir = Path.Combine(Application.StartupPath, "Templates");
			for (int i=0; i<names.Length; i++)
			{
				string name = names[i];
				string templatePath = Path.Combine(templatesDir, name + ".bct");
				if (File.Exists(templatePath))
					list.Add(new FavIcon(FavGroup.Templates, templatePath, name, abbreviations[i], Color.Red));
			}

			return list;
		}

		private static string[] DefaultFavIndicators = new string[] {"Bollinger Bands", 
																		"Candle Patterns", 
																		"Darvas Box",  
																		"MACD", 
																		"Momentum", 
																		"Moving Average", 
																		"Parabolic SAR",
																		"On Balance Volume",
																		"Stochastic Oscillator", 
																		"Relative Strength Index"};

	
		/// <summary>
		/// Serializes each icon in collection order and stores the list under the group's prefix;
		/// an empty collection stores the single "[Empty]" marker instead. Failures, including an
		/// unknown group, are rethrown as ApplicationException.
		/// </summary>
		public void SaveToRegistry(FavGroup group)
		{
			try
			{
				string prefix = FavIcon.GetPrefix(group);				
				ArrayList list = new ArrayList();

				foreach(FavIcon ind in this)
					list.Add(ind.Serialize());

				// Hack!! can't save empty lists, show this message for a empty sub key instead
				if (list.Count == 0)
					list.Add("[Empty]");
				
				Registry.SaveList(prefix, list);
			}
			catch (Exception e)
			{
				throw new ApplicationException("Could not save favorite indicators", e);
			}
		}

		public FavIcon[] ToArray()
		{
			FavIcon[] items = new FavIcon[this.Count];
			for(int i=0;i<this.Count;i++) items[i] = this[i];

			return items;
		}


		#region Collection stuff 
		/// <summary>
		/// Typed wrappers over CollectionBase.List. FavIcon does not override Equals, so Contains,
		/// IndexOf and Remove match by reference, not by content.
		/// </summary>
		public int Add(FavIcon value)
		{
			return this.List.Add(value);
		}

		public void Insert(int index, FavIcon value)
		{
			this.List.Insert(index, value);
		}
	
		public void Remove(FavIcon value)
		{
			this.List.Remove(value);
		}

		public void CopyTo(FavIcon[] array, int index)
		{
			this.List.CopyTo(array, index);
		}

		public FavIcon this[int index]
		{
			get
			{
				return (FavIcon)this.List[index];
			}
			set
			{
				this.List[index] = value;
			}
		}
		
		public bool Contains(FavIcon value)
		{
			return List.Contains(value);
		}

		public int IndexOf(FavIcon value)
		{
			return List.IndexOf(value);
		}
		#endregion
	}
}
