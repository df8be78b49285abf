/*
 * Extension shorthand so that "text {0}".Fmt(value) can be written instead of string.Format.
 */
namespace Evrofen
{
    public static class StringExt
    {
        public static string Fmt (this string str, params object[] formatParameters)
        {
            return string.Format(str, formatParameters);
        }
    }
}
