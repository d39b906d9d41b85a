/*
 * Saves and restores the layout of MDI child windows and rebuilds their forms. WorkspaceInfo
 * records the MDI frame's settings and builds one WindowInfo per savable child window. WindowInfo
 * stores each window's geometry, type and payload, turning the payload into a nested
 * BinaryFormatter byte array when saved and back into an object when loaded. SafeBinder resolves
 * type names during that nested step, rejecting types the permission check refuses and mapping old
 * type names to current types. CreateForm then picks a form class from the stored type name and
 * hands it the restored payload.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;

using BelbeNix.BullCharts.Common;
using BelbeNix.Charts;
using BelbeNix.Utils;
using BelbeNix.ChartsFramework.Data;

namespace BelbeNix.ChartsFramework
{
	public class SafeBinder : SerializationBinder
	{
		/// <summary>
		/// Loads the named assembly and looks up the type by name, ignoring case. A type that fails
		/// the permission check raises a SerializationException. That exception and any load or
		/// lookup failure fall through to the rename table in the catch block.
		/// </summary>
		public override Type BindToType(string assemblyName, string typeName)
		{
  			try
  			{
    			Type type = System.Reflection.Assembly.Load(assemblyName).GetType(typeName, true, true);

    			if(!BelbeNix.Collections.ItemBinder.IsPermittedType(type))
    			{
    				throw new SerializationException("Type '" + typeName + "' is not permitted in a BullCharts file.");
    			}

    			return type;
  			}
  			catch (Exception ex)
  			{
  				// The switch compares the lowercased name, so old names match whatever their
  				// casing. A matched name returns its current type, and the nested name
  				// "+serialiseinfo" maps to a top-level class.
  				switch(typeName.ToLower())
  				{
    				case "belbenix.chartsframework.data.genericsymbolsource":
      					return typeof(BelbeNix.ChartsFramework.Data.GenericSecurity);
    				case "belbenix.chartsframework.data.metastocksymbolsource":
      					return typeof(BelbeNix.ChartsFramework.Data.MetaStockSecurity);
    				case "belbenix.chartsframework.data.csvsymbolsource":
      					return typeof(BelbeNix.ChartsFramework.Data.CsvSecurity);

    				case "belbenix.charts.widgets.intervalplot":
      					return typeof(BelbeNix.Charts.Widgets.PricePlot);

    				case "belbenix.charts.widgets.coloredplot":
      					return typeof(BelbeNix.Charts.Widgets.StyledPlot);

    				case "belbenix.charts.widgets.signalplot":
      					return typeof(BelbeNix.Charts.Widgets.MarkerPlot);

  					case "belbenix.charts.widgets.fishersellipsewidget":
  					case "belbenix.charts.widgets.diagellipsewidget":
      					return typeof(BelbeNix.Charts.Widgets.FischersEllipseWidget);

		    		case "belbenix.chartsframework.scanmanager+serialiseinfo":
    		  			return typeof(ScanManagerSerialiseInfo);
    				case "belbenix.chartsframework.symbolmanager+serialiseinfo":
    					return typeof(SymbolManagerSerialiseInfo);
    				case "belbenix.chartsframework.searchmanager+serialiseinfo":
    					return typeof(SearchManagerSerialiseInfo);

		    		case "belbenix.charts.peninfo":
      					return typeof(PenInfo);
    				case "belbenix.charts.fontinfo":
      					return typeof(FontInfo);

    				default:
    					// Any other unresolved name in the widgets namespace ending in "Widget"
    					// loads as BrokenWidget. Other names rethrow the original exception.
    					if(typeName.StartsWith("BelbeNix.Charts.Widgets") && typeName.EndsWith("Widget"))
    					{
    						return typeof(BelbeNix.Charts.Widgets.BrokenWidget);
    					}
    					throw(ex);
  				}
  			}
		}
	}

	[Serializable()]	 
	public class WindowInfo : ISerializable
	{
		/// <summary>
		/// Throws ArgumentException unless the child is also a Form, because location, size, state
		/// and MDI parent are read from the Form. Floating is true when the form has no MDI parent.
		/// </summary>
		public WindowInfo(IFormChild frm)
		{               
			if(!(frm is Form))
			{
				throw new ArgumentException("Argument is not a form.");
			}

			Form form = (Form)frm;

			_location = form.Location;
			_windowState = form.WindowState;
			_size = form.Size;
			_guid = frm.Guid;
			_data = frm.Serialize();
			_type = frm.GetType();
			
			_tabName = frm.TabName;
			_floating = (((Form)frm).MdiParent == null);
		}

		protected WindowInfo(SerializationInfo info, StreamingContext context)
		{
			// The helper's version number decides whether _data needs a second decoding step.
			// Version 0 data is kept exactly as the helper restored it.
			int version = Serialization.GetVersion(info, typeof(WindowInfo));

			Serialization.DeSerialize(this,info,context, typeof(WindowInfo));
			
			if(version == 0)
			{
				return;
			}

			// From version 1 on, a byte array in _data holds a nested graph. It is decoded with
			// SafeBinder and the outer streaming context, and the decoded object replaces the
			// bytes.
			if(_data is Byte[])
			{
				try
				{
					MemoryStream stream = new MemoryStream((Byte[])_data);
					IFormatter formatter = new BinaryFormatter();

                    formatter.Binder = new SafeBinder();
                    formatter.Context = context;

					_data = formatter.Deserialize(stream);
				}
				catch
				{
					// A failed decode clears _data and marks the window unusable, so CreateForm
					// returns null for it instead of throwing.
					_data = null;
					_dataOk = false;
				}
			}		
		}
	
		[System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.LinkDemand, SerializationFormatter = true)]
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// Convert data into byte stream for serialization
			
			object temp = _data;

			// Outside test mode, a non-null payload is serialized to a byte array and swapped into
			// _data only while the helper writes the fields.
			if(!StaticInfo.TestMode && (_data != null))
			{
				MemoryStream stream = new MemoryStream();
				IFormatter formatter = new BinaryFormatter();
            
                formatter.Binder = new SafeBinder(); 
			    formatter.Context = context;
			
				formatter.Serialize(stream,_data) ;
				
                stream.Close();

				_data = stream.GetBuffer();
			}

			// Version 1 tells the reading constructor to decode the byte array.
			Serialization.SetVersion(info, 1, typeof(WindowInfo));
			Serialization.Serialize(this, info, context, typeof(WindowInfo));

			// Restores the live object so that saving does not leave the window holding bytes.
			_data = temp;
		}

		public Point Location { get {return _location;} set{_location = value;} }
		public Size Size { get {return _size;} set{_size = value;} }
		public Guid Guid { get {return _guid;} set{_guid = value;} }
		public Type Type { get {return _type;} set{_type = value;} }
		public string TabName { get {return _tabName;} set{_tabName = value;} }
		public bool Floating { get {return _floating;} set{_floating = value;} }
		public FormWindowState WindowState { get {return _windowState;} set{_windowState = value;} }
		/// <summary>
		/// Setting Data marks the payload usable again, even after a failed restore.
		/// </summary>
		public object Data { get {return _data;} set{_data = value; _dataOk = true;} }
		
		/// <summary>
		/// Copies the tab name onto any form that is created. A null result means the payload
		/// failed to load or did not match the stored type.
		/// </summary>
		public IFormChild CreateForm(AppRoot appRoot) 
		{
			IFormChild form = CreateFormInner(appRoot);
			
			if(form != null)
			{
				form.TabName = TabName;
			}

			return form;
		}

		private IFormChild CreateFormInner(AppRoot appRoot)
		{
			if(!_dataOk)
			{
				return null;
			}

			// The switch uses the type's short name only, without its namespace. Each case checks
			// the payload's runtime type, and a mismatch breaks out to return null.
			switch(_type.Name)
			{
				case "FormChart":
				{
					if(Data is Chart)
					{
						((Chart)Data).ClearStudies();

						return new FormChart(appRoot, (Chart)Data, true);
					}

					break;
				}
				case "FormBrowserWebView2":
				{
					if (Data is PageInfo)
					{
						return new FormBrowserWebView2(appRoot, (PageInfo)Data);
					}

					break;
				}
				case "FormBrowser":
				{
					if(Data is PageInfo)
					{
						return new FormBrowser(appRoot, (PageInfo)Data);
					}

					break;
				}
				case "FormScanResults":
				{
					// A null payload gives an empty scan results window. A string or ScanInfo
					// payload gives a window only if the form resolves a scan from it.
					if(Data == null)
					{
						return new FormScanResults(appRoot);
					}
					else if((Data is string) || (Data is FormScanResults.ScanInfo))
					{
						FormScanResults form = new FormScanResults(appRoot, Data);

						if(form.Scan == null)
						{
							return null;
						}

						return form;
					}

					break;
				}
				case "PortfolioManager":
				{
					// The payload must be a boxed int here, because any other value makes the
					// unboxing cast throw.
					return new PortfolioManager.Core.View.PortfolioManager((int)this.Data);
				}
				case "FormAlertManager":
				{
					// This form takes no payload, so any stored data is ignored.
					return new FormAlertManager();
				}
				case "WatchlistGridView":
				{
					if(Data is BellaTor.WatchlistGridView.WatchlistGridViewInfo)
					{					
						 return new BellaTor.WatchlistGridView((BellaTor.WatchlistGridView.WatchlistGridViewInfo)Data, (object)appRoot.FormMDI, SourceManager.DataSource,
							 			BelbeNix.BullAlert.Preferences.Instance.PriceInfoProvider,
							 			BelbeNix.BullAlert.Preferences.Instance.IdProvider);
					}
					
					break;
				}
			}

			return null;
		}

		private Point _location;
		private FormWindowState _windowState;
		private Size _size;
		private Guid _guid = Guid.Empty;
		private Type _type;
		private string _tabName;
		private object _data;
		private bool _floating;

		/// <summary>
		/// Not stored. The field initializer sets it true in every constructor, and only a failed
		/// decode clears it.
		/// </summary>
		[NonSerialized()]
		private bool _dataOk = true;
	}

	[Serializable()]	 
	public class WorkspaceInfo : ReadOnlyCollectionBase, ISerializable
	{
		/// <summary>
		/// Takes a snapshot of the MDI frame's current state. Building the snapshot also cleans the
		/// frame's z-order and symbol lists before the windows are read.
		/// </summary>
		public WorkspaceInfo(AppRoot appRoot)
		{
			_mdiLayout = appRoot.FormMDI.MdiLayout;

			if(appRoot.FormMDI.ScanLayoutWindow != null)
			{
				_scanLayoutWindow = appRoot.FormMDI.ScanLayoutWindow.Guid;
			}

			_symbolLinked = appRoot.FormMDI.SymbolLinked;
			_activePanelName = appRoot.FormMDI.ActivePanelName;
			_scanInfo = appRoot.FormMDI.ScanManagerInfo;
			_symbolInfo = appRoot.FormMDI.SymbolManagerInfo;
			_searchInfo = appRoot.FormMDI.SearchManagerInfo;			
			_layerInfo = appRoot.FormMDI.LayerManagerInfo;
			_alertInfo = appRoot.FormMDI.AlertManagerInfo;

			appRoot.FormMDI.CleanZOrderList();
			appRoot.FormMDI.CleanSymbolList();

			System.Collections.ArrayList forms = new System.Collections.ArrayList();

			// MDI children come first. Each child that is a Form, an IFormChild and savable gets
			// one WindowInfo, and the forms list remembers which children were taken.
			foreach(Control c in appRoot.FormMDI.MdiChildren)
			{
				if((c is Form) && (c is IFormChild) && (((IFormChild)c).CanSave))
				{
					WindowInfo windowInfo = new WindowInfo((IFormChild)c);
					InnerList.Add(windowInfo);

					if(appRoot.FormMDI.ActiveMdiChildEx == c)
					{
						_activeInfo = windowInfo;
					}
					forms.Add(c);
				}
			}

			// Z-order entries not already taken from the MDI children are added after them. An
			// active window found in either pass becomes ActiveInfo.
			foreach(Control c in appRoot.FormMDI.ZOrderList)
			{
				if((forms.IndexOf(c) < 0) && (c is Form) && (c is IFormChild) && (((IFormChild)c).CanSave))
				{
					WindowInfo windowInfo = new WindowInfo((IFormChild)c);
					InnerList.Add(windowInfo);

					if(appRoot.FormMDI.ActiveMdiChildEx == c)
					{
						_activeInfo = windowInfo;
					}
				}
			}

			// Keeps the frame's tab order, but only for GUIDs that have a saved WindowInfo. For
			// example, a tab order of A, B, C where B cannot be saved gives [A, C].
			_tabOrderList = new System.Collections.ArrayList();

			foreach(Form f in appRoot.FormMDI.TabOrderList)
			{
				if((f is IFormChild) && (((IFormChild)f).CanSave))
				{
					Guid guid = ((IFormChild)f).Guid;
					bool found = false;

					foreach(WindowInfo info in InnerList)
					{
						if(info.Guid == guid)
						{
							found = true;
							break;
						}
					}

					if(found)
					{
						_tabOrderList.Add(guid);
					}
				}
			}
		}

		/// <summary>
		/// All fields, including the window list, are restored by the shared helper. No window is
		/// created until a caller runs CreateForm.
		/// </summary>
		protected WorkspaceInfo(SerializationInfo info, StreamingContext context)
		{
			Serialization.DeSerialize(this,info,context, typeof(WorkspaceInfo));
		}
		
		[System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.LinkDemand, SerializationFormatter = true)]
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			Serialization.Serialize(this, info, context, typeof(WorkspaceInfo));}

		public LayoutMethod MdiLayout { get {return _mdiLayout;} }
		public Guid ScanLayoutWindow { get {return _scanLayoutWindow;} }
		public bool SymbolLinked { get {return _symbolLinked;} }
		public SerialiseInfo ScanManagerInfo { get {return _scanInfo;} }
		public SerialiseInfo SymbolManagerInfo { get {return _symbolInfo;} }
		public SerialiseInfo SearchManagerInfo { get {return _searchInfo;} }
		public SerialiseInfo LayerManagerInfo { get {return _layerInfo;} }
		public SerialiseInfo AlertManagerInfo { get {return _alertInfo;} }
		public string ActivePanelName { get {return _activePanelName;} }
		public WindowInfo ActiveInfo { get {return _activeInfo;} }
		public System.Collections.IList TabOrderList { get {return _tabOrderList;} }

		/// <summary>
		/// Typed wrappers over the read-only inner list, which only the constructor fills.
		/// </summary>
		public void CopyTo(WindowInfo[] array, int index) {InnerList.CopyTo(array,index);}
		public WindowInfo this[int index] {get {return (WindowInfo)InnerList[index];}}
		public bool Contains(WindowInfo value) {return InnerList.Contains(value);}
		public int IndexOf(WindowInfo value) {return InnerList.IndexOf(value);}

		private LayoutMethod _mdiLayout;
		private Guid _scanLayoutWindow = Guid.Empty;
		private bool _symbolLinked;
		private WindowInfo _activeInfo;
		private System.Collections.IList   _tabOrderList;
		private string _activePanelName = "";
		private SerialiseInfo _scanInfo;
		private SerialiseInfo _symbolInfo;
		private SerialiseInfo _searchInfo;
		private SerialiseInfo _layerInfo;
		private SerialiseInfo _alertInfo;
	}
}
