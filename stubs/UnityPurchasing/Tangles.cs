// Stand-in for the classes that Unity IAP's receipt-validation obfuscator generates into a project
// (UnityEngine.Purchasing.Security: GooglePlayTangle, AppleTangle). None was generated for this build, so they hold
// no key: Data() is empty, and a validator made from them refuses every receipt.
namespace UnityEngine.Purchasing.Security
{
    public class GooglePlayTangle
    {
        public static byte[] Data()
        {
            return new byte[0];
        }
    }

    public class AppleTangle
    {
        public static byte[] Data()
        {
            return new byte[0];
        }
    }
}
