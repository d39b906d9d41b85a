/*
 * Builds one labelled drop-down per alert setting, fills it with the names of that setting's enum
 * and selects the stored default or, failing that, the factory default. OK then writes each chosen
 * name to the alert registry key and into the Defaults cache.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;

using BelbeNix.BullAlert;
using BelbeNix.BullCharts.Common;

namespace BelbeNix.ChartsFramework
{
	/// <summary>
	/// Alerts > Properties: the settings every new alert starts with (how it notifies, how often,
	/// which prices it watches and its condition), kept as the user's alert defaults.
	/// </summary>
	public class FormAlertGlobalProps : Form
	{
		/// <summary>
		/// The three arrays are parallel by index, so a new setting needs an entry at the same
		/// place in each.
		/// </summary>
		private static readonly Setting[] _settings = { Setting.AlertMethod, Setting.AlertSetting, Setting.AlertDataSource, Setting.ConditionField, Setting.Condition };
		private static readonly Type[] _types = { typeof(AlertMethod), typeof(AlertSetting), typeof(AlertDataSource), typeof(PriceField), typeof(ConditionType) };
		private static readonly string[] _labels = { "Notify by:", "Frequency:", "Data:", "Price field:", "Condition:" };
		private ComboBox[] _boxes = new ComboBox[_settings.Length];

		public FormAlertGlobalProps()
		{
			// The height grows by one 28-pixel row per setting: five settings give 60 + 140 = 200.
			DialogHelper.SetUp(this, "Alert Properties", 300, 60 + 28 * _settings.Length);
			Icon = Preferences.AppIcon;

			for (int i = 0; i < _settings.Length; i++)
			{
				Label label = new Label();
				label.Text = _labels[i];
				label.SetBounds(12, 15 + 28 * i, 90, 20);
				ComboBox box = new ComboBox();
				box.DropDownStyle = ComboBoxStyle.DropDownList;
				box.SetBounds(105, 12 + 28 * i, 180, 21);
				// The items are enum names, so a choice is selected and saved as a string, not as
				// an enum value.
				box.Items.AddRange(Enum.GetNames(_types[i]));
				object value = Defaults.GetDefault(Alert.RegistryPath, Alert.AlertRegKey, _settings[i], _types[i], Alert.GetFactoryDefaultSetting(_settings[i]));
				box.SelectedItem = value.ToString();
				_boxes[i] = box;
				Controls.Add(label);
				Controls.Add(box);
			}

			DialogHelper.AddOkCancel(this, new EventHandler(btnOK_Click), true);
			BelbeNix.Controls.Themes.ApplyThemes(this);
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			using (RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(Alert.RegistryPath))
			{
				for (int i = 0; i < _settings.Length; i++)
				{
					// A box with nothing chosen is skipped, and its stored value stays as it was.
					if (_boxes[i].SelectedItem == null)
						continue;
					key.SetValue(_settings[i].ToString(), _boxes[i].SelectedItem.ToString());
					// The cache gets the same choice as the registry, so the two agree.
					Defaults.SetCachedValue(Alert.AlertRegKey, _settings[i], _boxes[i].SelectedItem);
				}
			}
			DialogResult = DialogResult.OK;
		}
	}
}
