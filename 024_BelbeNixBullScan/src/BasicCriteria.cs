/*
 * BasicCriteria holds one scan condition with up to three operands, a bar-count rule, an
 * importance and enabled/required flags. It turns these into a BullScript boolean expression, a
 * readable sentence, and an XML Criterion element, and it reads that element back. HasSecondValue,
 * HasThirdValue and HasParam decide which operands and which parameter each condition uses.
 * Serialize, Deserialize, Description, Values and MakeBoolBullScript all consult them, so they
 * must stay in agreement. Binary serialization goes through GetObjectData and the protected
 * constructor, and Clone copies the operands as well as the fields.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Xml;
using BelbeNix;
using BelbeNix.BullCharts.Common;
using BelbeNix.BullScript;
using BelbeNix.Collections;
using BelbeNix.Controls;
using BelbeNix.Utils;

namespace BelbeNix.BullScan
{
	/// <summary>
	/// Binary serialization is custom: GetObjectData and the protected constructor both delegate to
	/// the Serialization helper, passing this type.
	/// </summary>
	[Serializable]
	public class BasicCriteria : ICriteria, ICloneable, ISerializable
	{
		/// <summary>
		/// The operands are in order. The first is always used, the second only when HasSecondValue
		/// is true, and the third only when HasThirdValue is true.
		/// </summary>
		private IValue _firstValue;
		private IValue _secondValue;
		private IValue _thirdValue;
		/// <summary>
		/// The default is 5. The serialization constructor raises values below 1 to 1, but the XML
		/// reader and the property setter do not.
		/// </summary>
		private int _importance = 5;
		private ConditionType _condition;
		private MultiTickType _multiTick;
		/// <summary>
		/// A value of 1 means a single bar. Above 1, the expression is wrapped in alltrue/anytrue,
		/// except for Highest and Lowest, which use it as their lookback length.
		/// </summary>
		private int _multiTickDays = 1;
		/// <summary>
		/// This is read only by the Different and Within conditions, both in the script and in the
		/// sentence.
		/// </summary>
		private double _param;
		private bool _enabled = true;
		private bool _required;

		public enum MultiTickType
		{
			AnyTrue,
			AllTrue
		}

		#region Public Methods

		public BasicCriteria()
		{
		}

		/// <summary>
		/// MemberwiseClone copies the value fields, then each non-null operand is cloned so that
		/// editing the copy's operands leaves this instance untouched.
		/// </summary>
		public BasicCriteria Clone()
		{
			var result = (BasicCriteria)MemberwiseClone();
			if (_firstValue != null)
				result._firstValue = (IValue)_firstValue.Clone();
			if (_secondValue != null)
				result._secondValue = (IValue)_secondValue.Clone();
			if (_thirdValue != null)
				result._thirdValue = (IValue)_thirdValue.Clone();
			return result;
		}

		ICriteria ICriteria.Clone()
		{
			return Clone();
		}

		object ICloneable.Clone()
		{
			return Clone();
		}

		/// <summary>
		/// After the fields are restored, the importance is clamped to at least 1.
		/// </summary>
		protected BasicCriteria(SerializationInfo info, StreamingContext context)
		{
			Serialization.DeSerialize(this, info, context, typeof(BasicCriteria));

			if (_importance < 1)
				_importance = 1;
		}

		[SecurityPermission(SecurityAction.LinkDemand, SerializationFormatter = true)]
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			Serialization.Serialize(this, info, context, typeof(BasicCriteria));
		}

		#endregion

		/*
		<Criterion importance="10" enabled="true" required="true">
			<Condition type="(int)" param1="2" match="all|any" matchBars="2">
			<Operands>
			...
		*/
		#region XML

		public void Serialize(XmlWriter writer)
		{
			// Enabled is written only when false and required only when true, so an absent
			// attribute means the field default (true and false) that Deserialize relies on.
			writer.WriteStartElement("Criterion");
			if (!_enabled)
				writer.WriteAttributeString("enabled", XmlConvert.ToString(_enabled));
			if (_required)
				writer.WriteAttributeString("required", XmlConvert.ToString(_required));
			writer.WriteAttributeString("importance", XmlConvert.ToString(_importance));

			writer.WriteStartElement("Condition");				
			writer.WriteAttributeString("type", _condition.ToString());
			if (HasParam(_condition))
				writer.WriteAttributeString("param1", XmlConvert.ToString(_param));
			// We only write these out if we plan to use them, makes the xml a bit neater
			if (MultiTickDays > 1)
			{
				writer.WriteAttributeString("match", _multiTick == MultiTickType.AllTrue ? "all" : "any");
				writer.WriteAttributeString("matchBars", XmlConvert.ToString(MultiTickDays));
			}
			writer.WriteEndElement();

			// A first operand must be set before Serialize is called, because it is written
			// without a null check.
			writer.WriteStartElement("Operands");
			_firstValue.Serialize(writer);
			if (HasSecondValue(_condition))
				_secondValue.Serialize(writer);
			if (HasThirdValue(_condition))
				_thirdValue.Serialize(writer);
			writer.WriteEndElement();

			writer.WriteEndElement();
		}

		/// <summary>
		/// The reader is expected to sit on a Criterion element. The method returns null for an
		/// empty element, for a missing Condition, or when no Operands child yields a recognised
		/// operand. Only the first Condition is read, and only the first Operands element that
		/// yields at least one operand.
		/// </summary>
		public static ICriteria Deserialize(XmlReader reader)
		{
			if (reader.IsEmptyElement) // Must have a value
				return null;
			var res = new BasicCriteria();
			while (reader.MoveToNextAttribute())
			{
				switch (reader.Name)
				{
					case "enabled":
						res._enabled = XmlConvert.ToBoolean(reader.Value);
						break;
					case "required":
						res._required = XmlConvert.ToBoolean(reader.Value);
						break;
					case "importance":
						// The value is taken as read here, so zero or negative importances survive
						// XML loading.
						res._importance = XmlConvert.ToInt32(reader.Value);
						break;
				}
			}
			var hasCondition = false;
			var numberOperands = 0;
			XmlHelper xh = new XmlHelper(reader);
			while (xh.ReadThisLevel(true))
			{
				switch (reader.Name)
				{
					case "Condition":
						if (hasCondition)
							break;
						ReadXmlCondition(reader, res);
						hasCondition = true;
						break;
					case "Operands":
						// If an earlier Operands element yielded nothing, the count is still 0 and
						// this element is tried next.
						if (numberOperands == 0)
							numberOperands = ReadXmlOperands(reader, res);
						break;
				}
			}
			if (!hasCondition || numberOperands == 0)
				return null;
			return res;
		}

		private static void ReadXmlCondition(XmlReader reader, BasicCriteria res)
		{
			while (reader.MoveToNextAttribute())
			{
				switch (reader.Name)
				{
					case "type":
						// Parsing is case-insensitive and matches the ToString name that Serialize
						// writes; an unknown name throws ArgumentException.
						res._condition = (ConditionType)Enum.Parse(typeof(ConditionType), reader.Value, true);
						break;
					case "param1":
						res._param = XmlConvert.ToDouble(reader.Value);
						break;
					case "match":
						// Any value other than exactly "all" selects AnyTrue.
						res._multiTick = reader.Value == "all" ? MultiTickType.AllTrue : MultiTickType.AnyTrue;
						break;
					case "matchBars":
						res.MultiTickDays = XmlConvert.ToInt32(reader.Value);
						break;
				}
			}
		}

		/// <summary>
		/// Known child elements fill the operand slots in order and unknown ones are skipped. For
		/// example, Price, Foo, Number gives first = Price and second = Number, and the method
		/// returns 2. Operands past the third are counted but not stored, and the count is not
		/// checked against the condition's needs.
		/// </summary>
		private static int ReadXmlOperands(XmlReader reader, BasicCriteria res)
		{
			var numberOperands = 0;
			XmlHelper xh = new XmlHelper(reader);
			while (xh.ReadThisLevel(true))
			{
				IValue val = null;
				switch (reader.Name)
				{
					case "Price":
						val = PriceValue.Deserialize(reader);
						break;
					case "Number":
						val = NumberValue.Deserialize(reader);
						break;
					case "Indicator":
						val = IndicatorValue.Deserialize(reader);
						break;
					case "BullScript":
						val = BullScriptValue.Deserialize(reader);
						break;
					case "Fundamental":
						val = FundamentalValue.Deserialize(reader);
						break;
				}
				if (val != null)
				{
					switch (numberOperands)
					{
						case 0: res._firstValue = val;
							break;
						case 1: res._secondValue = val;
							break;
						case 2: res._thirdValue = val;
							break;
					}
					numberOperands++;
				}
			}
			return numberOperands;
		}
		#endregion

		#region Properties

		public IValue FirstValue
		{
			get { return _firstValue; }
			set { _firstValue = value; }
		}

		public IValue SecondValue
		{
			get { return _secondValue; }
			set { _secondValue = value; }
		}

		public IValue ThirdValue
		{
			get { return _thirdValue; }
			set { _thirdValue = value; }
		}

		public ConditionType Condition
		{
			get { return _condition; }
			set { _condition = value; }
		}

		public MultiTickType MultiTick
		{
			get { return _multiTick; }
			set { _multiTick = value; }
		}

		public int MultiTickDays
		{
			get { return _multiTickDays; }
			set { _multiTickDays = value; }
		}

		public double Parameter
		{
			get { return _param; }
			set { _param = value; }
		}

		/// <summary>
		/// The parts are joined with \r\n, the first character is capitalised, and the breaks
		/// become spaces. For example, if the first operand's description is "close", the second's
		/// is "50", the condition is Greater and the rule is 3 bars AllTrue, the text is
		/// "close\r\nis greater than\r\n50\r\nevery bar for the last 3 bars", which yields "Close
		/// is greater than 50 every bar for the last 3 bars."
		/// </summary>
		public string Description
		{
			get
			{
				string conditionDescription = "";

				switch (_condition)
				{
					case ConditionType.CrossAbove:
						conditionDescription = "crosses above";
						break;
					case ConditionType.CrossBelow:
						conditionDescription = "crosses below";
						break;
					case ConditionType.Crosses:
						conditionDescription = "crosses";
						break;
					case ConditionType.Greater:
						conditionDescription = "is greater than";
						break;
					case ConditionType.GreaterEq:
						conditionDescription = "is greater than or equal to";
						break;
					case ConditionType.Less:
						conditionDescription = "is less than";
						break;
					case ConditionType.LessEq:
						conditionDescription = "is less than or equal to";
						break;
					case ConditionType.Eq:
						conditionDescription = "is equal to";
						break;
					case ConditionType.NotEq:
						conditionDescription = "is not equal to";
						break;
					case ConditionType.Increased:
						conditionDescription = "has increased";
						break;
					case ConditionType.Decreased:
						conditionDescription = "has decreased";
						break;
					case ConditionType.Highest:
						conditionDescription = "is the highest it's been in " + _multiTickDays + " bars";
						break;
					case ConditionType.Lowest:
						conditionDescription = "is the lowest it's been in " + _multiTickDays + " bars";
						break;
					case ConditionType.Different:
						conditionDescription = "is different by at least " + _param + " to";
						break;
					case ConditionType.Within:
						conditionDescription = "is within " + _param + " of";
						break;
					case ConditionType.Between:
						conditionDescription = "is between";
						break;
					case ConditionType.NotBetween:
						conditionDescription = "is not between";
						break;
					case ConditionType.IsTrue:
						conditionDescription = "is true";
						break;
					case ConditionType.NotTrue:
						conditionDescription = "is not true";
						break;
					case ConditionType.ShowColumn:
						// ShowColumn returns early with its own sentence, skipping the operand and
						// bar-count text.
						return "Show " + _firstValue.Description + ".";
					case ConditionType.Defined:
						conditionDescription = "is defined";
						break;
					case ConditionType.TurnsUp:
						conditionDescription = "turned up";
						break;
					case ConditionType.TurnsDown:
						conditionDescription = "turned down";
						break;
				}

				var result = _firstValue.Description + "\r\n" + conditionDescription;
				if (HasSecondValue(_condition)) result += "\r\n" + _secondValue.Description;
				// The word "and" joins the two bounds used by Between and NotBetween.
				if (HasThirdValue(_condition)) result += "\r\nand " + _thirdValue.Description;

				// Highest and Lowest already state the bar count in their condition text, so the
				// suffix is skipped for them.
				if (MultiTickDays > 1 && !MultiTickIsSpecial)
				{
					if (MultiTick == MultiTickType.AllTrue)
						result += String.Format("\r\nevery bar for the last {0} bars", MultiTickDays);
					if (MultiTick == MultiTickType.AnyTrue)
						result += String.Format("\r\nany bar in the last {0} bars", MultiTickDays);
				}
				// Pretty up - Remove line breaks and make capital
				result = result.Substring(0, 1).ToUpper() + result.Substring(1);
				
				return result.Replace("\r\n", " ") + ".";
			}
		}

		public int Importance
		{
			get { return _importance; }
			set { _importance = value; }
		}

		public bool Enabled
		{
			get { return _enabled; }
			set { _enabled = value; }
		}

		public bool Required
		{
			get { return _required; }
			set { _required = value; }
		}

		public int ImageIndex
		{
			get
			{
				return 0;
			}
		}

		/// <summary>
		/// The array length follows the condition (1, 2 or 3), and entries can be null if an
		/// operand was never set.
		/// </summary>
		public IValue[] Values
		{
			get
			{
				if (!HasSecondValue(Condition)) return new[] {FirstValue};
				if (!HasThirdValue(Condition)) return new[] {FirstValue, SecondValue};
				return new[] {FirstValue, SecondValue, ThirdValue};
			}
		}

		/// <summary>
		/// For these two conditions MultiTickDays sets the lookback inside the expression instead
		/// of wrapping it.
		/// </summary>
		private bool MultiTickIsSpecial
		{
			get
			{
				return _condition == ConditionType.Lowest || _condition == ConditionType.Highest;
			}
		}

		#endregion

		#region Implementation

		/// <summary>
		/// Returns the bullscipt of this object. It can't be changed.
		/// </summary>
		public string MakeBoolBullScript()
		{
			// Each template uses {0}, {1} and {2} for the first, second and third operand scripts,
			// filled by String.Format below.
			string condition = "";
			switch (_condition)
			{
				case ConditionType.CrossAbove:
					condition = "cross({0}, {1})";
					break;
				case ConditionType.CrossBelow:
					// The arguments are swapped relative to CrossAbove, so the first operand
					// crossing below the second is written as the second crossing above the first.
					condition = "cross({1}, {0})";
					break;
				case ConditionType.Crosses:
					condition = "(cross({0}, {1}) or cross({1}, {0}))";
					break;

				case ConditionType.Greater:
					condition = "{0} > {1}";
					break;
				case ConditionType.GreaterEq:
					condition = "{0} >= {1}";
					break;
				case ConditionType.Less:
					condition = "{0} < {1}";
					break;
				case ConditionType.LessEq:
					condition = "{0} <= {1}";
					break;
				case ConditionType.Eq:
					condition = "{0} = {1}";
					break;
				case ConditionType.NotEq:
					condition = "{0} <> {1}";
					break;
				case ConditionType.Increased:
					condition = "{0} > hist({0},1)";
					break;
				case ConditionType.Decreased:
					condition = "{0} < hist({0},1)";
					break;
				case ConditionType.Highest:
					// The lookback is MultiTickDays minus one; with 10 bars the template becomes
					// {0} > hist(highest({0},9),1).
					condition = "{0} > hist(highest({0}," + (_multiTickDays - 1) + "),1)";
					break;
				case ConditionType.Lowest:
					condition = "{0} < hist(lowest({0}," + (_multiTickDays - 1) + "),1)";
					break;
				case ConditionType.Different:
					// InvariantCulture keeps the decimal point as '.', so 0.5 is never written as
					// "0,5" under a comma-decimal locale.
					condition = "abs(({0})-({1}))>=" + _param.ToString(System.Globalization.CultureInfo.InvariantCulture);
					break;
				case ConditionType.Within:
					condition = "abs(({0})-({1}))<=" + _param.ToString(System.Globalization.CultureInfo.InvariantCulture);
					break;

				case ConditionType.Between:
					// Using min and max lets the second and third operands be given in either
					// order.
					condition = "{0}>=min({1},{2}) and {0}<=max({1},{2})";
					break;
				case ConditionType.NotBetween:
					condition = "{0}<min({1},{2}) or {0}>max({1},{2})";
					break;
				case ConditionType.IsTrue:
					condition = "({0})";
					break;
				case ConditionType.NotTrue:
					condition = "not ({0})";
					break;
				case ConditionType.ShowColumn:
					condition = "true";
					break;

				case ConditionType.Defined:
					condition = "isdefined({0})";
					break;
				case ConditionType.TurnsUp:
					condition = "({0})>hist({0},1) and hist({0},1)<hist({0},2)";
					break;
				case ConditionType.TurnsDown:
					condition = "({0})<hist({0},1) and hist({0},1)>hist({0},2)";
					break;
			}
			
			// An operand whose script is exactly "Date" is replaced with "Now", and a null operand
			// becomes an empty string.
			string firstValue = _firstValue != null && _firstValue.BullScript.Equals("Date") ? "Now" : (_firstValue != null ? _firstValue.BullScript : "");
			string secondValue = _secondValue != null && _secondValue.BullScript.Equals("Date") ? "Now" : (_secondValue != null ? _secondValue.BullScript : "");
			string thirdValue = _thirdValue != null && _thirdValue.BullScript.Equals("Date") ? "Now" : (_thirdValue != null ? _thirdValue.BullScript : "");

			string result;
			// The number of format arguments follows the same operand rules as the templates, so
			// each placeholder used by a condition is filled.
			if (HasThirdValue(_condition))
				result = String.Format(condition, firstValue, secondValue, thirdValue);
			else if (HasSecondValue(_condition))
				result = String.Format(condition, firstValue, secondValue);
			else
				result = String.Format(condition, firstValue);

			// Take each condition and multiple by time to get MultiTickDays = 1 by default
			if (MultiTickDays > 1 && !MultiTickIsSpecial)
			{
				// For example, "C > 50" with 3 bars and AllTrue becomes "alltrue(C > 50,3)".
				if (MultiTick == MultiTickType.AllTrue)
					result = String.Format("alltrue({0},{1})", result, MultiTickDays);
				if (MultiTick == MultiTickType.AnyTrue)
					result = String.Format("anytrue({0},{1})", result, MultiTickDays);
			}
			return result;
		}

		public void ShowEditor()
		{
		}

		/// <summary>
		/// The parser is handed to each non-null operand in turn.
		/// </summary>
		public void PopulateBullScriptInfo(Parser parser)
		{
			if (_firstValue != null)
				_firstValue.PopulateBullScriptInfo(parser);
			if (_secondValue != null)
				_secondValue.PopulateBullScriptInfo(parser);
			if (_thirdValue != null)
				_thirdValue.PopulateBullScriptInfo(parser);
		}

		public static bool IsBoolean(ConditionType value)
		{
			return (value == ConditionType.IsTrue || value == ConditionType.NotTrue);
		}

		public static bool HasSecondValue(ConditionType value)
		{
			// This relies on the declared order of ConditionType: conditions from Increased to
			// Lowest and from IsTrue to TurnsDown take only one operand. Reordering the enum
			// changes which conditions read a second operand.
			return !((value >= ConditionType.Increased && value <= ConditionType.Lowest) || (value >= ConditionType.IsTrue && value <= ConditionType.TurnsDown));
		}

		public static bool HasThirdValue(ConditionType value)
		{
			return (value == ConditionType.Between || value == ConditionType.NotBetween);
		}

		public static bool HasParam(ConditionType value)
		{
			return (value == ConditionType.Different || value == ConditionType.Within);
		}

		/// <summary>
		/// Conditions and operands are compared by script and column name, and both first operands
		/// must be non-null. A second or third operand is compared only when both sides have one,
		/// so a null on either side counts as a match. Parameter, bar count, importance and flags
		/// are not compared.
		/// </summary>
		public bool SameCriteria(BasicCriteria anotherCriteria)
		{
			if (_condition != anotherCriteria.Condition)
				return false;

			if (_firstValue.BullScript != anotherCriteria.FirstValue.BullScript || _firstValue.ColumnName != anotherCriteria.FirstValue.ColumnName)
				return false;
			if (_secondValue != null && anotherCriteria.SecondValue != null)
			{
				if (_secondValue.BullScript != anotherCriteria.SecondValue.BullScript || _secondValue.ColumnName != anotherCriteria.SecondValue.ColumnName)
					return false;
			}
			if (_thirdValue != null && anotherCriteria.ThirdValue != null)
			{
				if (_thirdValue.BullScript != anotherCriteria.ThirdValue.BullScript || _thirdValue.ColumnName != anotherCriteria.ThirdValue.ColumnName)
					return false;
			}
			return true;
		}

		#endregion
	}
}
