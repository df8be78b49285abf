namespace Evrofen
{
    /// <summary>
    /// Sets how a sound group picks its next clip.
    /// </summary>
    public enum SoundGroupPlayMode
    {
        /// <summary>
        /// воспроизводим случайно
        /// </summary>
        Random,
        /// <summary>
        /// воспроизводим колесом
        /// </summary>
        Shuffle,
        /// <summary>
        /// воспроизводим случайно , но строго по порядку
        /// </summary>
        Sequentially
    }
}
