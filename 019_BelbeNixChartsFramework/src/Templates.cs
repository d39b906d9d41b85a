/*
 * Loads the chart template stored at the preferred default path, falling back to the built-in
 * default chart when nothing usable loads. Templates loaded without a file path record the path
 * they came from.
 */
using System.Xml.Serialization;
using BelbeNix.Charts;
using BelbeNix.BullCharts.Common;
using BelbeNix.Data;

namespace BelbeNix.ChartsFramework
{
	public class Templates
	{
		public Templates()
		{
		}

		/// <summary>
		/// Load default template
		/// </summary>
		public static Chart GetDefaultTemplate()
		{
			Chart defaultTemplate = GetDefaultTemplateRaw();
			if (defaultTemplate == null)
			{
				defaultTemplate = Chart.CreateDefault();
			}
			return defaultTemplate;
		
		}

		/// <summary>
		/// Any failure returns null, including a loaded object that is not a Chart, because the
		/// as-cast gives null and the property access then throws inside the try.
		/// </summary>
		private static Chart GetDefaultTemplateRaw()
		{
			string templatePath = Preferences.DefaultTemplatePath;

			try
			{
				Chart processedTemplate = Misc.LoadSerialiseObject(templatePath) as Chart;
				if (processedTemplate.templateFilePath == null ||
					processedTemplate.templateFilePath.Length == 0)
				{
					processedTemplate.templateFilePath = templatePath;
				}
				return processedTemplate;
			}
			catch { }

			return null;
		}

	}
}
