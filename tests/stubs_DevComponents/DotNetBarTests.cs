using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using DevComponents.Editors;
using Xunit;

namespace Tests.DevComponents
{
	public class DotNetBarTests
	{
		// The main window's bars, built as its designer code does: a manager with dock sites, the menu
		// bar in the top tool-bar site, a panel bar (DockContainerItem + PanelDockContainer) on the right.
		class MainWindow : Form
		{
			public DotNetBarManager Manager;
			public DockSite TopSite = new DockSite(), RightSite = new DockSite();
			public Bar MainMenu = new Bar(), Managers = new Bar(), Period = new Bar();
			public ButtonItem MenuFile = new ButtonItem(), Open = new ButtonItem(), Exit = new ButtonItem(), Day = new ButtonItem();
			public DockContainerItem PanelSymbols = new DockContainerItem();
			public PanelDockContainer Panel = new PanelDockContainer();
			public ControlContainerItem ChartPeriod = new ControlContainerItem();

			public MainWindow()
			{
				Manager = new DotNetBarManager(new Container());
				((ISupportInitialize)MainMenu).BeginInit();
				((ISupportInitialize)Managers).BeginInit();
				SuspendLayout();
				Manager.ParentForm = this;
				Manager.RightDockSite = RightSite;
				Manager.ToolbarTopDockSite = TopSite;
				RightSite.Controls.Add(Managers);
				RightSite.Dock = DockStyle.Right;
				Managers.Controls.Add(Panel);
				Managers.Items.AddRange(new BaseItem[] { PanelSymbols });
				Managers.LayoutType = eLayoutType.DockContainer;
				Managers.Name = "DockBarManagers";
				Managers.Size = new Size(200, 300);
				Managers.Text = "Security Manager";
				PanelSymbols.Control = Panel;
				PanelSymbols.Name = "panelSymbols";
				TopSite.Controls.Add(MainMenu);
				TopSite.Controls.Add(Period);
				TopSite.Dock = DockStyle.Top;
				MainMenu.DockSide = eDockSide.Top;
				MainMenu.Items.AddRange(new BaseItem[] { MenuFile });
				MainMenu.MenuBar = true;
				MainMenu.Name = "barMainMenu";
				MainMenu.Stretch = true;
				MenuFile.Name = "MdiMenuFile";
				MenuFile.SubItems.AddRange(new BaseItem[] { Open, Exit });
				MenuFile.Text = "&File";
				Open.Name = "MdiOpen";
				Open.Shortcuts.Add(eShortcut.CtrlO);
				Open.Text = "&Open...";
				Exit.BeginGroup = true;
				Exit.Name = "MdiExit";
				Exit.Text = "E&xit";
				Period.DockLine = 1;
				Period.Items.AddRange(new BaseItem[] { Day, ChartPeriod });
				Period.Name = "barPeriod";
				Day.Name = "ChartBarPeriodDay";
				Day.Text = "Day";
				ChartPeriod.Control = null;
				ChartPeriod.Name = "ChartPeriod";
				Controls.Add(RightSite);
				Controls.Add(TopSite);
				((ISupportInitialize)MainMenu).EndInit();
				((ISupportInitialize)Managers).EndInit();
				ResumeLayout(false);
			}
		}

		static T View<T>(Bar bar) where T : ToolStrip
		{
			return bar.Controls.OfType<T>().Single();
		}

		// Picking File > Open raises the manager's ItemClick with the Open item, after the File menu's
		// PopupOpen (where the main window fills its menus); the panel bar hosts its tab's panel.
		[Fact]
		public void MenuClickReachesManagerAndPanelIsDocked()
		{
			using (MainWindow form = new MainWindow())
			{
				List<object> clicked = new List<object>();
				List<string> opened = new List<string>();
				form.Manager.ItemClick += delegate(object sender, EventArgs e) { clicked.Add(sender); };
				form.Manager.PopupOpen += delegate(object sender, PopupOpenEventArgs e) { opened.Add(((BaseItem)sender).Name); };
				form.Show();
				Application.DoEvents();

				ToolStripMenuItem file = (ToolStripMenuItem)View<MenuStrip>(form.MainMenu).Items[0];
				Assert.Equal("&File", file.Text);
				file.ShowDropDown();
				Assert.Equal(new[] { "MdiMenuFile" }, opened);
				Assert.Equal(new[] { "&Open...", "", "E&xit" }, file.DropDownItems.Cast<ToolStripItem>().Select(i => i.Text).ToArray());
				file.DropDownItems[0].PerformClick();
				Assert.Equal(new object[] { form.Open }, clicked);
				Assert.Same(form.Open, form.Manager.GetItem("MdiOpen", true));
				Assert.Same(form.MainMenu, form.Manager.GetItemBar(form.Open));

				Assert.Same(form.Managers, form.Manager.Bars["DockBarManagers"]);
				Assert.Same(form.Managers, form.Panel.Parent);
				Assert.True(form.Panel.Visible);
				Assert.Equal(200, form.RightSite.Width);
			}
		}

		// A tool bar's control item is loaded when the bar shows it (the main window's period box and
		// the notes editor's font size box); what the user then types or picks is what the code reads.
		[Fact]
		public void ContainerLoadControlAndEnteredValuesReachTheCode()
		{
			using (MainWindow form = new MainWindow())
			{
				ComboBox period = new ComboBox();
				form.Manager.ContainerLoadControl += delegate(object sender, EventArgs e) { ((ControlContainerItem)sender).Control = period; };
				ComboItem daily = new ComboItem(), weekly = new ComboItem();
				daily.Text = "Daily";
				weekly.Text = "Weekly";
				period.Items.AddRange(new object[] { daily, weekly });
				TextBoxItem search = new TextBoxItem();
				search.Name = "textBoxItem1";
				form.Period.Items.Add(search);
				form.Show();
				Application.DoEvents();

				ToolStrip strip = View<ToolStrip>(form.Period);
				Assert.Same(period, strip.Items.OfType<ToolStripControlHost>().First().Control);
				period.SelectedIndex = 1;
				Assert.Equal("Weekly", period.Text);
				strip.Items.OfType<ToolStripControlHost>().Last().Control.Text = "BHP";
				Assert.Equal("BHP", search.Text);
			}
		}

		// A shortcut pressed in the main window clicks its item, unless it is one the manager leaves
		// to a focused edit box (Ctrl+C there copies the box's text, not the chart).
		[Fact]
		public void ShortcutClicksItemExceptInEditBox()
		{
			using (MainWindow form = new MainWindow())
			{
				List<object> clicked = new List<object>();
				form.Manager.ItemClick += delegate(object sender, EventArgs e) { clicked.Add(sender); };
				ButtonItem copy = new ButtonItem("GlobalCopy", "&Copy");
				copy.Shortcuts.Add(eShortcut.CtrlC);
				form.MenuFile.SubItems.Add(copy);
				form.Manager.AutoDispatchShortcuts.Add(eShortcut.CtrlC);
				TextBox box = new TextBox();
				Button chart = new Button();
				form.Controls.Add(box);
				form.Controls.Add(chart);
				form.Show();
				System.Reflection.MethodInfo keyDown = typeof(Control).GetMethod("OnKeyDown", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
				keyDown.Invoke(form, new object[] { new KeyEventArgs(Keys.Control | Keys.O) });
				form.ActiveControl = box;
				keyDown.Invoke(form, new object[] { new KeyEventArgs(Keys.Control | Keys.C) });
				Assert.Equal(new object[] { form.Open }, clicked);
				form.ActiveControl = chart;
				keyDown.Invoke(form, new object[] { new KeyEventArgs(Keys.Control | Keys.C) });
				Assert.Equal(new object[] { form.Open, copy }, clicked);
			}
		}

		// The toolbar layout the main window saves on exit comes back on the next start.
		[Fact]
		public void SavedLayoutIsLoadedBack()
		{
			string file = Path.GetTempFileName();
			try
			{
				using (MainWindow form = new MainWindow())
				{
					form.Show();
					form.Period.Visible = false;
					form.Manager.SaveDefinition(file);
				}
				using (MainWindow form = new MainWindow())
				{
					form.Show();
					Assert.True(form.Period.Visible);
					form.Manager.LoadDefinition(file);
					Assert.False(form.Period.Visible);
					Assert.True(form.MainMenu.Visible);
				}
			}
			finally
			{
				File.Delete(file);
			}
		}
	}
}
