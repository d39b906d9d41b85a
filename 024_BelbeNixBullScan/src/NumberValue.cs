/*
 * A constant numeric operand. It is written as a Number element with a value attribute and read
 * back by Deserialize, which tolerates commas as decimal separators. Its script form always uses
 * invariant formatting, while Description uses the current culture with digit grouping; no bar or
 * value modifiers apply.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Collections;
using System.Xml;

using BelbeNix.Collections;
using BelbeNix.Utils;
using BelbeNix.BullScript;

namespace BelbeNix.BullScan
{
	[Serializable()]
	public class NumberValue : IValue, ICloneable, ISerializable
	{
		double _number;

		public NumberValue()
		{
			
		}

		protected NumberValue( SerializationInfo info, StreamingContext context ) 
		{	
			Utils.Serialization.DeSerialize( this, info, context, typeof( NumberValue ) );
		}

		[SecurityPermission(SecurityAction.LinkDemand, Flags=SecurityPermissionFlag.SerializationFormatter)]
		public virtual void GetObjectData( SerializationInfo info, StreamingContext context ) 
		{
			Utils.Serialization.Serialize( this, info, context, typeof( NumberValue ) );
		}

		public void Serialize( System.Xml.XmlWriter writer )
		{
			writer.WriteStartElement( "Number" );
			// The value is written with the current culture's default number format.
			writer.WriteAttributeString( "value", _number.ToString() );
			writer.WriteEndElement();
		}

		public static NumberValue Deserialize( XmlReader reader )
		{
			NumberValue numberValue = new NumberValue();

			if ( reader.MoveToAttribute( "value" ) )
			{		
				// A parse failure is swallowed, so Number stays 0 while the element still counts
				// as present.
				try
				{
					// The ToDouble method was failing on me, control settings somewhere in
					// VS.net were causing it to throw always
					string numString = reader.Value.Replace( ",", "." );
					// For example, "2,5" becomes "2.5" before XmlConvert parses it.
					numberValue.Number = XmlConvert.ToDouble( numString );
				}
				catch
				{

				}

			}
			else
			{
				// Only a missing attribute is fatal; a malformed value is not.
				throw new ApplicationException( "Missing value attribute in Number tag." );
			}

			return numberValue;
		}

		public string ColumnName
		{
			get { return "Number"; }
		}

		public double Number
		{
			get { return _number; }
			set { _number = value; }
		}

		public string BullScript
		{
			get 
			{
				// This gives up to 18 decimal places and no exponent, so 2.5 becomes "2.5" and 3
				// becomes "3".
				return _number.ToString( "0.##################", System.Globalization.CultureInfo.InvariantCulture );
			}
		}

		public string ColumnBullScript
		{
			get 
			{
				return BullScript;
			}
		}

		public string Description
		{
			get 
			{
				// This uses the current culture with grouping, so 1234.5 is shown as "1,234.5"
				// under an English culture.
				return _number.ToString("#,0.##################");
			}
		}

		public IDictionary GetAttributes()
		{
			// A constant carries no display attributes, so callers must allow null.
			return null;
		}

		public object Clone()
		{
			return this.MemberwiseClone();
		}

		public void PopulateBullScriptInfo( Parser parser )
		{
		}
	}
}
