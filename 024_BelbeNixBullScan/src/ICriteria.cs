using System;
using System.Windows.Forms;
using System.Xml;

namespace BelbeNix.BullScan
{
	/// <summary>
	/// ICriteria is an interface that must
	/// be implemented by all criteria classes.
	/// </summary>
	public interface ICriteria : ICloneable
	{
		/// <summary>
		/// Description of this criteria
		/// </summary>
		string Description {get;}
		
		/// <summary>
		/// Relative percent importance of this criteria,
		/// ignored unless this criteria is part of a recommended criteria
		/// </summary>
		int Importance {get; set;}
		
		/// <summary>
		/// Index of the image associated with the criteria
		/// </summary>
		int ImageIndex {get;}
		
		/// <summary>
		/// Is criteria enabled?
		/// </summary>
		bool Enabled {get; set;}
		
		/// <summary>
		/// Is this criterion required in order for the scan to succeed
		/// </summary>
		bool Required {get; set;}

		/// <summary>
		/// All IValues associated with this criterion
		/// </summary>
		IValue[] Values {get;}
		
		/// <summary>
		/// Return a copy of this criteria
		/// </summary>
		ICriteria Clone();

		/// <summary>
		/// Save the criteria to XML
		/// </summary>
		/// <param name="writer">XmlWriter</param>
		void Serialize(XmlWriter writer);
		
		/// <summary>
		/// Create boolean part of BullScript used to verify this criteria
		/// </summary>
		string MakeBoolBullScript();
		
		/// <summary>
		/// Show the editor for this criteria
		/// </summary>
		void ShowEditor();

		/// <summary>
		/// Populate the BullScript info with the parameters needed to validate any associated scripts
		/// </summary>
		/// <param name="parser"></param>
		void PopulateBullScriptInfo(BullScript.Parser parser);

	}
}
