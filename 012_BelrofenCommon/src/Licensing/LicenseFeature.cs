/*
 * Holds one license feature as a LicenseProperty, a LicensePropertyType and a typed value:
 * BoolValue, DateValue, IntValue or StringValue, chosen by the type. The string constructor
 * converts license text. A BOOLEAN feature is always true, a DATE goes through
 * LicenseConstants.ParseDate, and a number accepts "unlimited", which becomes UNLIMITED_COUNT. The
 * int constructor takes only number types. ValueAsString turns the stored value back into text,
 * showing UNLIMITED_COUNT as "unlimited".
 */
using System;
using System.Globalization;

namespace Belrofen.Common.Licensing
{
    /// <summary>
    /// Represents a single logical feature associated with a license
    /// </summary>
    public class LicenseFeature
    {
        /// <summary>
        /// Constructor for the LicenseFeature instance.
        /// </summary>
        /// <param name="property">Specifies the license feature.</param>
        /// <param name="valueType">Specifies the value type (e.g., boolean, int)</param>
        /// <param name="stringValue">Specifies the value of the license feature (e.g., yes, no, 123).</param>
        public LicenseFeature(LicenseProperty property, LicensePropertyType valueType, String stringValue)
        {
            // Any exception from parsing in Initialise propagates out of the constructor, so a
            // value that cannot be parsed produces no object.
            Initialise(property, valueType, stringValue);
        }

        /// <summary>
        /// Builds a NUMBER or AGGREGATE_NUMBER feature directly from an int; any other type throws
        /// ArgumentException, and StringValue stays null and BoolValue false.
        /// </summary>
        public LicenseFeature(LicenseProperty property, LicensePropertyType valueType, int value)
        {
            if (valueType != LicensePropertyType.NUMBER && valueType != LicensePropertyType.AGGREGATE_NUMBER)
                throw new ArgumentException("Invalid value type for int constructor", "valueType");

            Property = property;
            ValueType = valueType;
            IntValue = value;
        }

        /// <summary>
        /// A BOOLEAN feature ignores stringValue and sets BoolValue to true, so being present means
        /// enabled. A type with no case only logs, which leaves every value at its default. For the
        /// number types a null stringValue throws NullReferenceException at ToUpperInvariant.
        /// </summary>
        private void Initialise(LicenseProperty property, LicensePropertyType valueType, String stringValue)
        {
            switch (valueType)
            {
                case LicensePropertyType.BOOLEAN:
                    BoolValue = true;
                    break;

                case LicensePropertyType.DATE:
                    DateValue = LicenseConstants.ParseDate(stringValue);
                    break;

                case LicensePropertyType.NUMBER:
                case LicensePropertyType.AGGREGATE_NUMBER:
                    // Both sides are upper-cased, so "unlimited", "Unlimited" and "UNLIMITED" all
                    // match.
                    if (stringValue.ToUpperInvariant() == "unlimited".ToUpperInvariant())
                    {
                        IntValue = LicenseConstants.UNLIMITED_COUNT;
                    }
                    else
                    {
                        // Int32.Parse throws FormatException on non-digits and OverflowException
                        // beyond the int range; the digits 9999999 also store the sentinel and
                        // later display as "unlimited".
                        IntValue = Int32.Parse(stringValue, CultureInfo.InvariantCulture);
                    }

                    break;

                case LicensePropertyType.STRING:
                    StringValue = stringValue;
                    break;

                default:
                    Serilog.Log.Debug("initialise: Was not expecting case: '{ValueType}'", valueType);
                    break;
            }

            // Property and ValueType are set after the switch, so they are only assigned once the
            // value has converted without throwing.
            Property = property;
            ValueType = valueType;
        }

        /// <summary>
        /// The license feature
        /// </summary>
        public LicenseProperty Property { get; private set; }

        /// <summary>
        /// The type of the value
        /// </summary>
        public LicensePropertyType ValueType { get; private set; }

        /// <summary>
        /// Returns the string representation of the value
        /// </summary>
        public String ValueAsString
        {
            // Looks only at ValueType to choose which backing value to format, so the result
            // depends on the constructor having filled the matching value.
            get
            {
                String result = "";

                switch (ValueType)
                {
                    case LicensePropertyType.BOOLEAN:
                        // Features from the string constructor always show "Yes", because
                        // Initialise sets BoolValue to true for every BOOLEAN feature.
                        result = BoolValue ? "Yes" : "No";
                        break;

                    case LicensePropertyType.DATE:
                        // ToLongDateString formats with the current culture, so this text can
                        // differ between machines, unlike the invariant parsing in ParseDate.
                        result = DateValue.ToLongDateString();
                        break;

                    case LicensePropertyType.NUMBER:
                    case LicensePropertyType.AGGREGATE_NUMBER:
                        // Any IntValue equal to UNLIMITED_COUNT displays as "unlimited", whether
                        // it came from that keyword, from the digits 9999999 or from the int
                        // constructor.
                        if (IntValue == LicenseConstants.UNLIMITED_COUNT)
                        {
                            result = "unlimited";
                        }
                        else
                        {
                            result = IntValue.ToString(CultureInfo.InvariantCulture);
                        }

                        break;

                    case LicensePropertyType.STRING:
                        result = StringValue;
                        break;

                    default:
                        Serilog.Log.Debug("ValueAsString: Was not expecting case: '{ValueType}'", ValueType);
                        break;
                }

                return result;
            }
        }

        /// <summary>
        /// The value of the license feature
        /// </summary>
        public String StringValue { get; private set; }

        public Boolean BoolValue { get; private set; }

        public DateTime DateValue { get; private set; }

        /// <summary>
        /// Starts at -1, so features that are not numbers report -1 rather than 0.
        /// </summary>
        public Int32 IntValue { get; private set; } = -1;
    }
}
