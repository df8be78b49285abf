namespace Evrofen
{
    /// <summary>
    /// Sets how overlapping playback on a channel is limited when a new clip starts.
    /// </summary>
    public enum SoundChannelMode
    {
        /// <summary>
        /// можно много клипов одновременно (classic)
        /// </summary>
        Default,
        /// <summary>
        /// no limit: the same as Default
        /// </summary>
        NO = Default,
        /// <summary>
        /// один и тот же клип можно запустить много раз - будет остановлен последний клип
        /// но можно много разных звуков в любой момент
        /// </summary>
        ForbiddenMultiplyBySound,
        /// <summary>
        /// нельзя ни один звук одновременно запустить - будет остановлен последний клип
        /// </summary>
        ForbiddenAnyMultiply,
        /// <summary>
        /// the clip waits until the clips playing on the channel have ended, then plays
        /// </summary>
        Queue
    }
}
