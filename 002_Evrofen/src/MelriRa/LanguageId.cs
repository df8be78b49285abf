/*
 * Integer language ids from 0 to 7; the language rules, flags and language buttons in FirstScene
 * list languages in this same order, index for index.
 */
namespace MelriRa
{
    /// <summary>
    /// Language ids as stored in GameApp.GameSetting.LanguageId.
    /// </summary>
    public static class LanguageId
    {
        public const int English = 0;
        public const int Russian = 1;
        public const int Spanish = 2;
        public const int German = 3;
        public const int Italian = 4;
        public const int French = 5;
        public const int Portuguese = 6;
        public const int Turkish = 7;
    }
}
