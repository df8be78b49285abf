namespace MelriRa
{
    /// <summary>
    /// Parental gate puzzle held by GameApp.ParentalControl.
    /// </summary>
    public interface IParentalControl
    {
        object CreateRequest(params object[] args);

        bool CheckAnswer(object answer, object request);
    }
}
