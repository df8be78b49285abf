// Stand-in for PaperPlaneTools' Rate Box settings (RateBoxConditions, RateBoxTextSettings, RateBoxSettings), which
// cannot be had here: the values the game configures the rate prompt with.
namespace PaperPlaneTools
{
    public class RateBoxConditions
    {
        public int MinSessionCount;
        public int MinCustomEventsCount;
        public int DelayAfterInstallInSeconds;
        public int DelayAfterLaunchInSeconds;
        public int PostponeCooldownInSeconds;
        public bool RequireInternetConnection;
    }

    public class RateBoxTextSettings
    {
        public string Title;
        public string Message;
        public string RateButtonTitle;
        public string PostponeButtonTitle;
        public string RejectButtonTitle;
    }

    public class RateBoxSettings
    {
        public bool UseIOSReview;
    }
}
