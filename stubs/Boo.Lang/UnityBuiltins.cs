// Stand-in for UnityScript.Lang.UnityBuiltins: UnityScript's parseInt and parseFloat.
using System;
using System.Globalization;

namespace UnityScript.Lang
{
    public static class UnityBuiltins
    {
        public static int parseInt(string value)
        {
            return int.Parse(value, CultureInfo.InvariantCulture);
        }

        public static int parseInt(float value)
        {
            return (int)value;
        }

        public static int parseInt(double value)
        {
            return (int)value;
        }

        public static int parseInt(int value)
        {
            return value;
        }

        public static float parseFloat(string value)
        {
            return float.Parse(value, CultureInfo.InvariantCulture);
        }

        public static float parseFloat(float value)
        {
            return value;
        }

        public static float parseFloat(double value)
        {
            return (float)value;
        }

        public static float parseFloat(int value)
        {
            return value;
        }
    }
}
