namespace Evrofen
{
    /// <summary>
    /// one shot
    /// loop
    /// ping pong
    /// </summary>
    public enum TweenLoopType
    {
        /// <summary>
        /// Once plays one pass, Loop restarts from the start, and PingPong reverses direction.
        /// </summary>
        Once,
        Loop,
        PingPong,
        Simple = Once
    }

    /// <summary>
    /// linear
    /// SD waves
    /// </summary>
    public enum TweenMotionType
    {
        /// <summary>
        /// The curve used to shape tween progress.
        /// </summary>
        Linear,
        Sinusoidal,
        Cosinusoidal,
        None = Linear
    }
}
