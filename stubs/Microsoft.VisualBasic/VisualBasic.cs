// Stand-in for Microsoft.VisualBasic.dll (not served for Mono here): only the members that the pages call,
// following the VB language rules (Nothing compares and replaces as "", DBNull does not convert).
using System;
using System.Globalization;

namespace Microsoft.VisualBasic
{
	public enum CompareMethod
	{
		Binary = 0,
		Text = 1
	}

	public static class Strings
	{
		public static string Replace(string Expression, string Find, string Replacement, int Start = 1, int Count = -1, CompareMethod Compare = CompareMethod.Binary)
		{
			if (string.IsNullOrEmpty(Expression) || Start > Expression.Length)
				return null;
			string text = Expression.Substring(Start - 1);
			if (string.IsNullOrEmpty(Find) || Count == 0)
				return text;
			StringComparison comparison = Compare == CompareMethod.Text ? StringComparison.CurrentCultureIgnoreCase : StringComparison.Ordinal;
			var sb = new System.Text.StringBuilder();
			int pos = 0, found, done = 0;
			while ((Count < 0 || done < Count) && (found = text.IndexOf(Find, pos, comparison)) >= 0)
			{
				sb.Append(text, pos, found - pos).Append(Replacement);
				pos = found + Find.Length;
				done++;
			}
			return sb.Append(text, pos, text.Length - pos).ToString();
		}

		public static string Format(object Expression, string Style = "")
		{
			if (Expression == null)
				return "";
			IFormattable formattable = Expression as IFormattable;
			if (formattable != null && !string.IsNullOrEmpty(Style))
				return formattable.ToString(Style, CultureInfo.CurrentCulture);
			return Convert.ToString(Expression, CultureInfo.CurrentCulture);
		}
	}

	public static class Interaction
	{
		public static object IIf(bool Expression, object TruePart, object FalsePart)
		{
			return Expression ? TruePart : FalsePart;
		}
	}

	public static class Versioned
	{
		public static bool IsNumeric(object Expression)
		{
			if (Expression is string)
			{
				double d;
				return double.TryParse(((string)Expression).Trim(), NumberStyles.Any, CultureInfo.CurrentCulture, out d);
			}
			TypeCode code = Convert.GetTypeCode(Expression);
			return code == TypeCode.Boolean || (code >= TypeCode.SByte && code <= TypeCode.Decimal);
		}
	}

	public static class DateAndTime
	{
		public static DateTime Today
		{
			get { return DateTime.Today; }
		}

		public static DateTime Now
		{
			get { return DateTime.Now; }
		}

		public static int Year(DateTime DateValue)
		{
			return DateValue.Year;
		}
	}
}

namespace Microsoft.VisualBasic.CompilerServices
{
	public static class Operators
	{
		public static int CompareString(string Left, string Right, bool TextCompare)
		{
			int result = string.Compare(Left ?? "", Right ?? "", TextCompare ? StringComparison.CurrentCultureIgnoreCase : StringComparison.Ordinal);
			return Math.Sign(result);
		}

		public static bool ConditionalCompareObjectGreater(object Left, object Right, bool TextCompare)
		{
			if (Left is DBNull || Right is DBNull)
				throw new InvalidCastException("Operator '>' is not defined for DBNull.");
			if ((Left == null || Left is string) && (Right == null || Right is string))
				return CompareString((string)Left, (string)Right, TextCompare) > 0;
			return Conversions.ToDouble(Left) > Conversions.ToDouble(Right);
		}
	}

	public static class Conversions
	{
		public static string ToString(object Value)
		{
			if (Value == null)
				return null;
			if (Value is DBNull)
				throw new InvalidCastException("Conversion from type 'DBNull' to type 'String' is not valid.");
			return Convert.ToString(Value, CultureInfo.CurrentCulture);
		}

		public static int ToInteger(object Value)
		{
			return checked((int)Math.Round(ToDouble(Value), MidpointRounding.ToEven));
		}

		public static bool ToBoolean(object Value)
		{
			string text = Value as string;
			bool b;
			if (text != null && bool.TryParse(text.Trim(), out b))
				return b;
			return ToDouble(Value) != 0;
		}

		internal static double ToDouble(object Value)
		{
			if (Value == null)
				return 0;
			if (Value is bool)
				return (bool)Value ? -1 : 0;
			string text = Value as string;
			double d;
			if (text != null)
			{
				if (double.TryParse(text.Trim(), NumberStyles.Any, CultureInfo.CurrentCulture, out d))
					return d;
				throw new InvalidCastException(string.Format("Conversion from string \"{0}\" is not valid.", text));
			}
			if (Value is DBNull || !(Value is IConvertible) || Value is DateTime || Value is char)
				throw new InvalidCastException(string.Format("Conversion from type '{0}' is not valid.", Value.GetType().Name));
			return Convert.ToDouble(Value, CultureInfo.CurrentCulture);
		}
	}
}
