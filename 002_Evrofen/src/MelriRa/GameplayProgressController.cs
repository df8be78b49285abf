/*
 * Tracks score toward three stars for the current level and records level flags in the save.
 * Constructor loads the level's saved data and subscribes to GlobalEvent. Initialization sets the
 * maximum score, which must arrive before scoring because progress divides by it. Each AddScore
 * advances progress, marks newly filled stars and broadcasts progress views; other messages save
 * flags or the final progress, or answer queries.
 */
using Evrofen;
using DorvoRix;
using UnityEngine;
using System;
using System.Collections.Generic;

using static GameApp.MessageInterface.GamePlay;
using static GameApp.MessageInterface.GamePlay.Interactive;
using Evrofen.Logger;
using static GameApp.GameSaveStorage;

namespace MelriRa
{
    [ElementDefinition(Name = "Gameplay Progress Controller", Path = "_MelriRa/Build with Leo/GamePlay", Tooltip = "gameplay progress controller")]
    public class GameplayProgressController : Element, IDisposable
    {
        public INPUT_POINT<int> Initialization = new INPUT_POINT<int>();
        public OUTPUT_POINT StarProgressComplete = new OUTPUT_POINT();

        int _maxScore;
        int _currentScore;
        /// <summary>
        /// Each star covers a third of the overall progress range.
        /// </summary>
        float _progressPerStar = 1f / 3f;
        /// <summary>
        /// Fill state of the three stars; it is emptied once all three are full, and that stops
        /// further scoring.
        /// </summary>
        List<float> _currentProgressByStar = new List<float>() { 0f, 0f, 0f };
        LevelData _levelData;

        public override void Constructor()
        {
            _levelData = Singleton<GameApp>.Instance.GameSave.GetLevelData(Singleton<GameApp>.Instance.GameInternal.CurrentLevelName);

            Evrofen.MonoBehaviourSingleton<GlobalEvent>.Instance.Subscribe(this);

            Initialization.Handler = value =>
            {
                _maxScore = value;
            };
        }

        [GlobalEvent.HandlerEvent]
        void OnAddScrore(AddScore ev)
        {
            if (_currentProgressByStar.Count == 0)
                return;

            // Example with a maximum of 6: the third point gives progress 0.5, which is about 1.5
            // stars, so star 0 is marked full and star 1 is reported at about 0.5.
            _currentScore += 1;
            float currentProgress = GetProgress();


            float clampedValue = currentProgress / _progressPerStar;
            int completeStars = (int)clampedValue;
            float rest = clampedValue - completeStars;

            for (int i = 0; i < completeStars; i++)
            {
                // Stars that are already full are skipped, so each one fires StarProgressComplete
                // only once.
                if (_currentProgressByStar[i] < 1f)
                {
                    _currentProgressByStar[i] = 1f;
                    StarProgressComplete.Execute();
                    GlobalEvent.BaseEvent<UpdateProgressView>.Call(new UpdateProgressView(i, 1f));
                }
            }

            // Below three full stars, the partly filled star is reported with the remainder; at
            // three, the list is cleared.
            if(completeStars < 3)
            {
                GlobalEvent.BaseEvent<UpdateProgressView>.Call(new UpdateProgressView(completeStars, rest));
            }
            else
            {
                _currentProgressByStar.Clear();
            }
        }

        [GlobalEvent.HandlerEvent]
        void OnGetProgress(GetProgress ev)
        {
            ev.Result(GetProgress());
        }

        [GlobalEvent.HandlerEvent]
        void OnLevelComplete(GameApp.MessageInterface.GamePlay.LevelComplete ev)
        {
            // Stars receives the overall progress fraction from 0 to 1, not a count of stars.
            _levelData.Stars = GetProgress();
            Singleton<GameApp>.Instance.GameSave.Save();
        }

        [GlobalEvent.HandlerEvent]
        void OnIntroStarted(GameApp.MessageInterface.GamePlay.Intro.Start ev)
        {
            _levelData.IntroWasShowed = true;
            Singleton<GameApp>.Instance.GameSave.Save();
        }

        [GlobalEvent.HandlerEvent]
        void OnInteractiveActivate(GameApp.MessageInterface.GamePlay.Interactive.Start ev)
        {
            // Handles Interactive.Start, whatever the method name says, and records that the level
            // was played.
            _levelData.WasPlaying = true;
            Singleton<GameApp>.Instance.GameSave.Save();
        }

        [GlobalEvent.HandlerEvent]
        void OnGetLevelState(GetLevelState ev)
        {
            ev.Result(_levelData);
        }

        float GetProgress()
        {
            return Mathf.Clamp01((float)_currentScore / (float)_maxScore);
        }

        public void Dispose()
        {
            MonoBehaviourSingleton<GlobalEvent>.Instance.Unsubscribe(this);
        }
    }
}
