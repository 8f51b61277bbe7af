/*
 * Static helpers that map display rule strings and gadget enums onto WinForms dock styles,
 * temperature units, unit symbols and display styles, plus a Celsius/Fahrenheit value conversion.
 * String inputs are compared after ToUpper, so matching ignores case. Unrecognized inputs to the
 * mapping methods fall back to a neutral result: DockStyle.None, Measure.None, an empty symbol or
 * Text, while Convert throws for unsupported pairs.
 */
using System;
using System.Windows.Forms;

namespace TalbeNia.Shared
{
    public class MeasureConverter
    {
        public static DockStyle ConvertToDockStyle(GadgetDockStyle dockStyle)
        {
            DockStyle currentStyle = DockStyle.None;
            switch (dockStyle)
            {
                case GadgetDockStyle.Top:
                    currentStyle = DockStyle.Top;
                    break;
                case GadgetDockStyle.Bottom:
                    currentStyle = DockStyle.Bottom;
                    break;
                case GadgetDockStyle.Left:
                    currentStyle = DockStyle.Left;
                    break;
                case GadgetDockStyle.Right:
                    currentStyle = DockStyle.Right;
                    break;
                case GadgetDockStyle.PanelFill:
                    currentStyle = DockStyle.Fill;
                    break;
                case GadgetDockStyle.PanelNone:
                // PanelNone and any value not listed both give DockStyle.None.
                default:
                    currentStyle = DockStyle.None;
                    break;
            }
            return currentStyle;
        }

        public static Measure ConvertToValueUnit(string unit)
        {
            // A null unit gives Measure.None instead of an exception; "c", "Cel" and "CELSIUS" all
            // map to Celsius.
            if (unit==null) return Measure.None;

            switch (unit.ToUpper())
            {
                case "C":
                case "CEL":
                case "CELSIUS":
                    return Measure.Celsius;
                case "F":
                case "FAH":
                case "FAHRENHEIT":
                    return Measure.Fahrenheit;
                default:
                    return Measure.None;
            }
        }

        public static string ConvertToUnitString(Measure unit)
        {
            switch (unit)
            {
                case Measure.Celsius:
                    return "℃";
                case Measure.Fahrenheit:
                    return "℉";
                default:
                    // Measure.None and any other value yield an empty string.
                    return "";
            }
        }

        /// <summary>
        /// Callers must pass a non-null type, since ToUpper is called on it directly; names other
        /// than the four listed give Text.
        /// </summary>
        public static GagetEntityDisplayStyle ConvertToValueType(string type)
        {
            switch (type.ToUpper())
            {
                case "BOOL":
                    return GagetEntityDisplayStyle.BOOL;
                case "HEX":
                    return GagetEntityDisplayStyle.HEX;
                case "LAMP":
                    return GagetEntityDisplayStyle.LAMP;
                case "SWITCH":
                    return GagetEntityDisplayStyle.SWITCH;
                default:
                    return GagetEntityDisplayStyle.Text;
            }
        }



        internal static double Convert(Measure measureFrom, Measure measureTo, double value)
        {
            if (measureFrom == Measure.Celsius && measureTo == Measure.Fahrenheit)
            {
                // For example, 100 °C gives 100 * 1.8 + 32 = 212 °F.
                return value * 1.8 + 32;
            }
            else if (measureFrom == Measure.Fahrenheit && measureTo == Measure.Celsius)
            {
                // This is the inverse of the branch above: 212 °F gives (212 - 32) / 1.8 = 100 °C.
                return (value - 32) / 1.8;
            }
            else
            {
                // Any other pair throws, including converting a unit to itself and any pair
                // involving Measure.None.
                throw new NotImplementedException("Measure Converting is not fully implemented");
            }
        }
    }
}
