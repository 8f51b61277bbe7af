using System;
using System.Collections.Generic;

namespace TalbeNia.Service
{
    /// <summary>
    /// Orders sheet names of the form "Type Address": outdoor units first, then indoor units, then
    /// the rest, and by numeric address within one type.
    /// </summary>
    class SheetCompare : IComparer<string>
    {
        public int Compare(string x, string y)
        {
            string xType = GetType(x);
            string yType = GetType(y);

            //  비교대상이 같을때
            if (String.Compare(xType, yType) == 0)
            {
                int xAddress = GetAddress(x);
                int yAddress = GetAddress(y);

                // Plain subtraction is enough because both addresses come from int.TryParse; an
                // address that does not parse counts as 0.
                return xAddress - yAddress;
            }
            else
            {
                // Two different types: outdoor units, indoor units, the other types by name, and
                // mode change units last.
                switch (xType)
                {
                    case "OutdoorUnit":
                        return -1;//xType 타입 자리를 앞으로
                    case "IndoorUnit":
                        if (yType == "OutdoorUnit")
                            return 1;//yType 타입 자리를 앞으로
                            // An indoor unit against any type other than outdoor falls through to
                            // the final -1, so it sorts ahead of that type.
                            break;
                    case "ModeChangeUnit":
                        return 1;//yType 타입 자리를 앞으로
                    default:
                        if (yType == "OutdoorUnit" || yType == "IndoorUnit")
                            return 1;
                        if (yType != "ModeChangeUnit")
                            return String.Compare(xType, yType);
                        break;

                }
                // Reached for indoor-vs-other and for any other type against a mode change unit,
                // which then sorts ahead of the other name.
                return -1;//그대로
            }
        }

        private string GetType(string name)
        {
            // A name with no space makes IndexOf return -1 and Substring throw, so every name must
            // contain a space after the type.
            int firstNumericIndex = name.IndexOf(" ");
            return name.Substring(0, firstNumericIndex);
        }

        private int GetAddress(string name)
        {
            int firstNumericIndex = name.IndexOf(" ");
            // Everything after the first space is the address text, e.g. "IndoorUnit 12" gives
            // "12" and then 12.
            string addressString = name.Substring(firstNumericIndex + 1, name.Length - firstNumericIndex - 1);
            int address;
            int.TryParse(addressString, out address);
            return address;
        }
    }
}
