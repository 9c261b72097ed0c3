// Stand-in for UnityScript.Lang.UnityBuiltins: UnityScript's parseInt and parseFloat.
namespace UnityScript.Lang
{
    public static class UnityBuiltins
    {
        public static int parseInt(float value)
        {
            return (int)value;
        }

        public static float parseFloat(int value)
        {
            return value;
        }
    }
}
