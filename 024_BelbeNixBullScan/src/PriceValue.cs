/*
 * A price-field operand, such as close, last, change over N bars, highest high or lowest low over
 * N bars, typical price or mid price, with the base class's bar and value modifiers. The field
 * decides the script, column name, description, caching and attributes, and the bar count only
 * matters for fields that use ticks. In XML it is a Price element with field and bars attributes
 * and an optional nested Modifier. Close is treated as one bar earlier than Last through
 * AdjustedDaysAgo.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Collections;
using System.Xml;

using BelbeNix.Collections;
using BelbeNix.Utils;
using BelbeNix.BullCharts.Common;

namespace BelbeNix.BullScan
{
	[Serializable()]
	public class PriceValue : ModifyableValue, ISerializable
	{
		int _ticks;
		/// <summary>
		/// The default field is Last, which keeps that value if deserialization cannot read a
		/// field.
		/// </summary>
		PriceField _field = PriceField.Last;
		
		public PriceValue()
		{
		}

		protected PriceValue( SerializationInfo info, StreamingContext context ) : base( info, context )
		{	
			Utils.Serialization.DeSerialize( this, info, context, typeof( PriceValue ) );
			// The field is read again from its string entry through PriceFieldUtils; any failure,
			// such as a missing entry, is ignored and keeps the value already held.
			try
			{
				_field = PriceFieldUtils.Parse( info.GetString("_field") );
			}
			catch
			{

			}
		}

		[SecurityPermission(SecurityAction.LinkDemand, Flags=SecurityPermissionFlag.SerializationFormatter)]
		public override void GetObjectData( SerializationInfo info, StreamingContext context ) 
		{
			// The base data is written first so the modifier fields are saved along with this
			// class's fields.
			base.GetObjectData( info, context );
			Utils.Serialization.Serialize( this, info, context, typeof( PriceValue ) );
		}

		public override void Serialize( System.Xml.XmlWriter writer )
		{
			writer.WriteStartElement( "Price" );
			writer.WriteAttributeString( "field", _field.ToString() );
			// bars is written only for the fields that Deserialize requires it for.
			if ( UsesTicks() )
				writer.WriteAttributeString( "bars", XmlConvert.ToString( _ticks ) );

			ModifySerialize( writer );

			writer.WriteEndElement();
		}

		/// <summary>
		/// Attributes may appear in any order, because the required-attribute checks run after the
		/// loop. An ApplicationException is thrown if field is missing or if a tick field has no
		/// bars.
		/// </summary>
		public static PriceValue Deserialize( XmlReader reader )
		{
			PriceValue priceValue = new PriceValue();

			bool foundField = false;
			bool foundTicks = false;

			while ( reader.MoveToNextAttribute() )
			{
				if ( reader.Name == "field" )
				{
					foundField = true;
					priceValue.Field = (PriceField)Enum.Parse( typeof( PriceField ), reader.Value, true );
				}
				if ( reader.Name == "bars" )
				{
					foundTicks = true;
					priceValue.Ticks = XmlConvert.ToInt32( reader.Value );
				}
			}

			if ( !foundField )
			{
				throw new ApplicationException( "Missing field attribute in Price tag." );
			}
			if ( priceValue.UsesTicks() && !foundTicks )
			{
				throw new ApplicationException( "Missing bars attribute in Price tag." );
			}

			XmlHelper helper = new XmlHelper( reader );
			// Child elements are scanned, and only an element named Modifier is applied.
			while ( helper.ReadThisLevel( true ) )
			{
				if ( reader.Name == "Modifier" )
				{
					priceValue.ReadXmlModifier( reader );
				}
			}

			return priceValue;
		}

		public PriceField Field
		{
			get { return _field; }
			set { _field = value; }
		}

		public int Ticks
		{
			get { return _ticks; }
			set { _ticks = value; }
		}

		public override string ColumnName
		{
			get 
			{
				string columnName;

				switch ( _field )
				{
					case PriceField.Close:
						columnName = "Close";
						break;
					case PriceField.Ticks:
						// These labels match the hhv and llv scripts; for example, Ticks with 20
						// gives "HHV(20)".
						columnName = "HHV(" + _ticks.ToString() + ")";
						break;
					case PriceField.TicksPercent:
						columnName = "LLV(" + _ticks.ToString() + ")";
						break;
					default:
						columnName = PriceFieldUtils.ToString(_field);
						break;
				}

				return ModifyColumnName( columnName );
			}
		}

		/// <summary>
		/// This decides whether bars is written to and required in XML; Description uses
		/// PriceFieldUtils.UsesTicks instead.
		/// </summary>
		private bool UsesTicks()
		{
			switch ( Field )
			{
				case PriceField.Change:
				case PriceField.ChangePercent:
				case PriceField.Ticks:
				case PriceField.TicksPercent:
					return true;
			}
			return false;
		}

		public override string BullScriptRaw
		{
			get 
			{
				switch ( _field )
				{
					case PriceField.Close:
					case PriceField.Last:
						return "Close";
					case PriceField.Change:
						// For example, ChangePercent with 5 bars gives
						// "100*(C-hist(C,5))/hist(C,5)".
						return string.Format("C-hist(C,{0})", _ticks );
					case PriceField.ChangePercent:
						return string.Format("100*(C-hist(C,{0}))/hist(C,{0})", _ticks );
					case PriceField.Ticks:
						return string.Format("hhv(H,{0})", _ticks);
					case PriceField.TicksPercent:
						return string.Format("llv(L,{0})", _ticks );
					case PriceField.Typical:
						return "((H+L+C)/3)";
					case PriceField.Mid:
						return "((H+L)/2)";
					case PriceField.Value:
						return "Value";
					default:
						// Other fields use their display name with spaces removed as the script
						// name.
						return PriceFieldUtils.ToString(_field).Replace( " ", "" );
				}
			}
		}

		public override string Description
		{
			get 
			{
				string description;
				if ( _field == PriceField.Close )
				{
					description = "Close";
				}
				else
				{
					description = PriceFieldUtils.ToString(_field);
				}

				if ( PriceFieldUtils.UsesTicks( _field ) )
				{
					// Singular and plural forms: 1 gives " over 1 bar" and 14 gives " over 14
					// bars".
					if ( _ticks == 1 )
					{
						description += string.Format( " over 1 {0}", TickUnit );
					}
					else
					{
						description += string.Format( " over {0} {1}s", _ticks, TickUnit );
					}
				}

				return ModifyDescription( description );
			}
		}

		protected override int AdjustedDaysAgo
		{
			get
			{
				if ( _field == PriceField.Close )
				{
					// Close means the prior bar's close, so DaysAgo 0 becomes 1: the script
					// becomes "hist(Close, 1)", the column becomes "Prev Close" and the
					// description becomes "previous Close".
					return DaysAgo + 1;
				}
				return DaysAgo;
			}
		}

		public override bool CacheInVariable
		{
			get
			{
				// Computed formula fields return true; plain fields, such as Close, return false.
				switch ( _field )
				{
					case PriceField.Change:
					case PriceField.ChangePercent:
					case PriceField.Ticks:
					case PriceField.TicksPercent:
					case PriceField.Typical:
					case PriceField.Mid:
						return true;
				}
				return false;
			}
		}

		public override IDictionary GetAttributes()
		{
			switch( _field )
			{
				case PriceField.Volume:
				case PriceField.Value:
				case PriceField.Trades:
				case PriceField.OpenInterest:
				{
					// Volume-like fields get "dp" set to 0, which ModifyAttributes drops when a
					// change is set; all other fields return null.
					IDictionary attribs = new Hashtable();
					attribs.Add( "dp", 0 );
					return ModifyAttributes( attribs );
				}
			}

			return null;
		}

		/// <summary>
		/// Ticks and TicksPercent both map to "High Low Channel", using result index 0 and 1
		/// respectively; a field with no mapping returns null.
		/// </summary>
		public IndicatorValue MakeEquivalentIndicator()
		{
			IndicatorValue iValue = new IndicatorValue();

			switch( _field )
			{
				case PriceField.Value:
					iValue.IndicatorName = "Value Traded";
					break;
				case PriceField.Trades:
					iValue.IndicatorName = "Trades";
					break;
				case PriceField.Ticks:
					iValue.IndicatorName= "High Low Channel";
					iValue.Arguments = new object[] { _ticks };
					iValue.ResultIndex = 0;
					break;
				case PriceField.TicksPercent:
					iValue.IndicatorName = "High Low Channel";
					iValue.Arguments = new object[] { _ticks };
					iValue.ResultIndex = 1;
					break;
				case PriceField.Typical:
					iValue.IndicatorName = "Typical Price";
					break;
				case PriceField.Mid:
					iValue.IndicatorName = "Median Price";
					break;
				default:
					return null;
			}

			return iValue;
		}
	}
}
