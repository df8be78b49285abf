using System;

namespace MelriRa
{
    /// <summary>
    /// Catalogue of the maker's other games held by GameApp.AnotherGames.
    /// </summary>
    public interface IAnotherGames
    {
        void Initialize();

        int GetStoredVersion();

        void GetAnotherGames(Action<object> result);
    }
}
