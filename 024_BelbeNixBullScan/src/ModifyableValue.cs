/*
 * Base class for scan operands that can be shifted back a number of bars and changed by a plus,
 * minus, multiply or divide amount, optionally as a percentage. Subclasses build their raw script,
 * column name, description and attributes, then pass each through ModifyBullScript,
 * ModifyColumnName, ModifyDescription or ModifyAttributes to apply the modifier. Modifier settings
 * are written to and read from XML by ModifySerialize and ReadXmlModifier, and binary
 * serialization goes through Utils.Serialization. The variable name is not serialized; when it is
 * set, BullScript wraps it instead of the raw script.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Collections;
using System.Xml;

using BelbeNix.Collections;
using BelbeNix.Utils;
using BelbeNix.BullScript;
using BelbeNix.BullCharts.Common;

	namespace BelbeNix.BullScan
	{
	[Serializable()]
	public abstract class ModifyableValue : IValue, ICloneable, ISerializable
	{
		/// <summary>
		/// The unit word used in column names and descriptions; an "s" is appended for counts above
		/// one, as in "3 bars ago".
		/// </summary>
		protected static string TickUnit = "bar";

		ChangeType _changeType;
		double _changeAmount;
		int _daysAgo;
		bool _percent;
		/// <summary>
		/// Not serialized, so it is null after deserialization and BullScript falls back to
		/// BullScriptRaw until it is assigned again.
		/// </summary>
		[NonSerialized()] string _variableName;

		protected ModifyableValue()
		{
			
		}

		public Object Clone()
		{
			// MemberwiseClone copies every field of the runtime type, so subclass fields are
			// copied too.
			return this.MemberwiseClone();
		}

		protected ModifyableValue( SerializationInfo info, StreamingContext context ) 
		{	
			Utils.Serialization.DeSerialize( this, info, context, typeof( ModifyableValue ) );
		}

		[SecurityPermission(SecurityAction.LinkDemand, Flags=SecurityPermissionFlag.SerializationFormatter)]
		public virtual void GetObjectData( SerializationInfo info, StreamingContext context ) 
		{
			Utils.Serialization.Serialize( this, info, context, typeof( ModifyableValue ) );
		}

		public abstract void Serialize( System.Xml.XmlWriter writer );

		public void ModifySerialize( System.Xml.XmlWriter writer )
		{
			// An operand with no change and no bar shift writes no Modifier element at all.
			if ( _changeType == ChangeType.None && _daysAgo == 0 )
				return ;

			writer.WriteStartElement( "Modifier" );

			if ( _changeType != ChangeType.None )
			{
				// The lower-cased enum name, such as "plus", round-trips because ReadXmlModifier
				// parses it case-insensitively.
				writer.WriteAttributeString( "operator", _changeType.ToString().ToLower() );

				// This uses the raw _percent flag rather than Percent; for example, 5 in percent
				// mode is written as "5%".
				string str = XmlConvert.ToString( _changeAmount );
				
				if ( _percent )
					str = str + "%";

				writer.WriteAttributeString( "amount", str );
			}
			if ( _daysAgo != 0 )
				writer.WriteAttributeString( "barsAgo", XmlConvert.ToString( _daysAgo ) );

			writer.WriteEndElement();
		}

		/// <summary>
		/// The reader must be on the Modifier element. Unknown attributes are skipped, and missing
		/// ones leave the current values unchanged. Enum.Parse throws on an unrecognised operator.
		/// </summary>
		public void ReadXmlModifier( XmlReader reader )
		{
			while ( reader.MoveToNextAttribute() )
			{
				switch ( reader.Name )
				{
					case "operator":
						_changeType = (ChangeType)Enum.Parse( typeof( ChangeType ), reader.Value, true );
						break;
					case "amount":
						string str = reader.Value;
						// For example, "10%" sets _percent to true and leaves "10" to be parsed as
						// the amount.
						_percent = str.EndsWith( "%" );
						if ( _percent )
							str = str.Substring( 0, str.Length - 1 );

						_changeAmount = XmlConvert.ToDouble( str );
						break;
					case "barsAgo":
						_daysAgo = XmlConvert.ToInt32( reader.Value );
						break;
				}		
			}
		}

		public abstract string Description { get; }
		public abstract string ColumnName { get; }
		public abstract IDictionary GetAttributes();
		public abstract string BullScriptRaw { get; }
		public abstract bool CacheInVariable { get; }

		public ChangeType ChangeType
		{
			get { return _changeType; }
			set { _changeType = value; }
		}

		public double ChangeAmount
		{
			get { return _changeAmount; }
			set { _changeAmount = value; }
		}

		public int DaysAgo
		{
			get { return _daysAgo; }
			set { _daysAgo = value; }
		}

		public bool Percent
		{
			// This is false for None and Divide even when the flag is set, so those change types
			// never get percent handling.
			get { return _percent && _changeType != ChangeType.None && _changeType != ChangeType.Divide; }
			set { _percent = value; }
		}

		/// <summary>
		/// Subclasses override this to keep the bar shift out of the script, column name and
		/// description.
		/// </summary>
		protected virtual bool AllowBarModify()
		{
			return true;
		}

		/// <summary>
		/// Subclasses override this to keep the value change out of the script, column name,
		/// description and attributes.
		/// </summary>
		protected virtual bool AllowValueModify()
		{
			return true;
		}

		/// <summary>
		/// This is the bar offset the Modify methods use; PriceValue overrides it.
		/// </summary>
		protected virtual int AdjustedDaysAgo
		{
			get
			{
				return DaysAgo;
			}
		}

		/// <summary>
		/// The value change goes first, then the bar shift. For example, "High" with Plus 5 in
		/// percent mode and 2 bars back gives "High+5%", then "High+5% 2 bars ago". Note that
		/// string.Format writes the amount in the current culture.
		/// </summary>
		protected string ModifyColumnName( string colName )
		{
			if ( AllowValueModify() && OpScript.Length > 0)
			{
				colName += string.Format( "{0}{1}", OpScript, _changeAmount );
				if ( Percent )
					colName += "%";
			}

			if ( AllowBarModify() )
			{
				if ( AdjustedDaysAgo == 1 )
					colName = "Prev " + colName;
				else if ( AdjustedDaysAgo > 1)
					colName = string.Format( "{0} {1} {2}s ago", colName, AdjustedDaysAgo, TickUnit );
			}
			return colName;
		}

		/// <summary>
		/// Unlike ModifyColumnName, the bar phrase comes before the value change; for example,
		/// "Volume" one bar back with Minus 3 gives "Volume of the previous bar - 3".
		/// </summary>
		protected string ModifyDescription( string description )
		{
			if ( AllowBarModify() )
			{
				if ( AdjustedDaysAgo == 1 )
				{
					if ( this is PriceValue )
					{
						description = string.Format( "previous {0}", description );
					}
					else
					{
						description += string.Format( " of the previous {0}", TickUnit );
					}
				}
				if ( AdjustedDaysAgo > 1 )
					description += string.Format( " of {0} {1}s ago", AdjustedDaysAgo, TickUnit );
			}

			if ( AllowValueModify() )
			{
				if (OpScript.Length > 0 )
					description += string.Format( " {0} {1}", OpScript, _changeAmount );

				if ( Percent )
					description += "%";
			}

			return description;
		}

		/// <summary>
		/// hist wraps the script first and the arithmetic wraps the result, so "Close" two bars
		/// back with Multiply 2 gives "((hist(Close, 2))*2)". Invariant culture keeps the decimal
		/// point as ".".
		/// </summary>
		protected string ModifyBullScript( string bullScript )
		{
			if ( AllowBarModify() && AdjustedDaysAgo > 0 )
			{
				bullScript = "hist(" + bullScript + ", " + AdjustedDaysAgo + ")";
			}

			if ( AllowValueModify() && OpScript.Length > 0 )
			{
				if ( !Percent )
				{
					bullScript = "((" + bullScript + ")" + OpScript + _changeAmount.ToString( System.Globalization.CultureInfo.InvariantCulture ) + ")";
				}
				else
				{
					// A percentage becomes a factor: Plus 10 gives 1.1, Minus 10 gives 0.9 and
					// Multiply 50 gives 0.5. Divide never reaches this branch, because Percent is
					// false for it.
					double amount = _changeAmount;
					switch ( _changeType )
					{
						case ChangeType.Plus:
							amount = 1 + _changeAmount / 100;
							break;
						case ChangeType.Minus:
							amount = 1 - _changeAmount / 100;
							break;
						case ChangeType.Multiply:
							amount = _changeAmount / 100;
							break;
					}

					bullScript = "((" + bullScript + ")*" + amount.ToString( System.Globalization.CultureInfo.InvariantCulture ) + ")";
				}
			}
			return bullScript;
		}

		/// <summary>
		/// The "dp" and "textformat" hints are removed whenever a change is set, so the subclass's
		/// formatting is not applied to the changed value. The dictionary passed in is modified in
		/// place.
		/// </summary>
		protected IDictionary ModifyAttributes(IDictionary attribs)
		{
			if ( AllowValueModify() && ChangeType != ChangeType.None )
			{
				if ( attribs.Contains( "dp" ) )
					attribs.Remove( "dp" );

				if ( attribs.Contains( "textformat" ) )
					attribs.Remove( "textformat" );
			}

			return attribs;
		}

		/// <summary>
		/// An empty string, returned for None or any unlisted type, turns off the value change in
		/// all three Modify methods.
		/// </summary>
		private string OpScript
		{
			get
			{
				switch ( _changeType )
				{
					case ChangeType.Plus:
						return "+";
					case ChangeType.Minus:
						return "-";
					case ChangeType.Multiply:
						return "*";
					case ChangeType.Divide:
						return "/";
				}
				return "";
			}
		}

		/// <summary>
		/// When a variable name is assigned, that name is used in place of the raw expression, and
		/// the modifiers are still applied on top.
		/// </summary>
		public string BullScript
		{
			get 
			{
				if ( VariableName == null )
					return ModifyBullScript( BullScriptRaw );
				
				return ModifyBullScript( VariableName );
			}
		}

		public virtual string ColumnBullScript
		{
			get 
			{
				return BullScript;
			}
		}

		internal string VariableName
		{
			get { return _variableName; }
			set { _variableName = value; }
		}

		/// <summary>
		/// This hook does nothing by default.
		/// </summary>
		public virtual void PopulateBullScriptInfo( Parser parser )
		{
		}
	
	}
}
