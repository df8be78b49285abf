/*
 * Turns global gameplay messages into graph output signals. Constructor subscribes the element to
 * GlobalEvent, whose attributed handlers each fire a matching output; Dispose unsubscribes. Most
 * handlers pass a message straight on. Progress updates fire only for a full star, player movement
 * fires only on start and stop transitions, and the interactive start fires only once per
 * instance. Cutscene movement drives the same start and stop outputs directly.
 */
using Evrofen;
using DorvoRix;
using UnityEngine;
using System;

using static GameApp.MessageInterface.GamePlay;
using static GameApp.MessageInterface.GamePlay.Build;
using static GameApp.MessageInterface.GamePlay.Interactive;
using static GameApp.MessageInterface.GamePlay.Intro;
using static GameApp.MessageInterface.GUI;

using static MelriRa.GameplayGUILogic.MessageInterface;

namespace MelriRa
{
    [ElementDefinition(Name = "Common Gameplay Events", Path = "_MelriRa/Build with Leo/GamePlay", Tooltip = "common gameplay events")]
    public class CommonGameplayEvents : Element, IDisposable
    {
        public OUTPUT_POINT IntroStarted = new OUTPUT_POINT();
        public OUTPUT_POINT IntroSkipped = new OUTPUT_POINT();
        public OUTPUT_POINT BuildObjectInfo = new OUTPUT_POINT();
        public OUTPUT_POINT BuildStarted = new OUTPUT_POINT();
        public OUTPUT_POINT BuildTakePart = new OUTPUT_POINT();
        public OUTPUT_POINT BuildPlacePart = new OUTPUT_POINT();
        public OUTPUT_POINT BuildRootMoveToPart = new OUTPUT_POINT();
        public OUTPUT_POINT BuildComplete = new OUTPUT_POINT();
        /// <summary>
        /// Carries the boolean state of the part-name voice message to the graph.
        /// </summary>
        public OUTPUT_POINT<bool> BuildPartNameVoice = new OUTPUT_POINT<bool>();
        public OUTPUT_POINT InteractiveActive = new OUTPUT_POINT();
        public OUTPUT_POINT InteractiveRun = new OUTPUT_POINT();
        /// <summary>
        /// Fired by the complete-window message, not by an interactive message.
        /// </summary>
        public OUTPUT_POINT InteractiveComplete = new OUTPUT_POINT();
        public OUTPUT_POINT ReturnToMenu = new OUTPUT_POINT();
        public OUTPUT_POINT StarCollect = new OUTPUT_POINT();
        public OUTPUT_POINT InteractiveStarted = new OUTPUT_POINT();
        public OUTPUT_POINT MovementStart = new OUTPUT_POINT();
        public OUTPUT_POINT MovementStop = new OUTPUT_POINT();
        public OUTPUT_POINT Signal = new OUTPUT_POINT();

        /// <summary>
        /// True between a nonzero and a zero Movemenent message; only player movement messages
        /// change it.
        /// </summary>
        bool _movementStarted;
        /// <summary>
        /// Cleared on the first Interactive.Start, so later ones fire nothing.
        /// </summary>
        bool _engineNotStarted = true;

        public override void Constructor()
        {
            Evrofen.MonoBehaviourSingleton<GlobalEvent>.Instance.Subscribe(this);
        }

        [GlobalEvent.HandlerEvent]
        void OnIntroStart(GameApp.MessageInterface.GamePlay.Intro.Start ev)
        {
            IntroStarted.Execute();
        }

        [GlobalEvent.HandlerEvent]
        void OnBuildObjectInfo(Intro.BuildObjectInfo ev)
        {
            BuildObjectInfo.Execute();
        }

        [GlobalEvent.HandlerEvent]
        void OnIntroSkipped(Skipped ev)
        {
            IntroSkipped.Execute();
        }

        [GlobalEvent.HandlerEvent]
        void OnBuildStart(GameApp.MessageInterface.GamePlay.Build.Start ev)
        {
            BuildStarted.Execute();
        }

        [GlobalEvent.HandlerEvent]
        void OnBuildTakePart(GameApp.MessageInterface.GamePlay.Build.TakePart ev)
        {
            BuildTakePart.Execute();
        }

        [GlobalEvent.HandlerEvent]
        void OnBuildPlacePart(GameApp.MessageInterface.GamePlay.Build.PlacePart ev)
        {
            BuildPlacePart.Execute();
        }

        [GlobalEvent.HandlerEvent]
        void OnBuildRootMoveToPart(RootMoveToPart ev)
        {
            BuildRootMoveToPart.Execute();
        }

        [GlobalEvent.HandlerEvent]
        void OnBuildComplete(Build.Complete ev)
        {
            BuildComplete.Execute();
        }

        [GlobalEvent.HandlerEvent]
        void OnBuildPartNameVoice(PlayPartNameVoice ev)
        {
            BuildPartNameVoice.Execute(ev.State);
        }

        [GlobalEvent.HandlerEvent]
        void OnInteractiveActivate(GameApp.MessageInterface.GamePlay.Interactive.Activate ev)
        {
            InteractiveActive.Execute();
        }

        [GlobalEvent.HandlerEvent]
        void OnInteractiveRun(GameApp.MessageInterface.GamePlay.Interactive.Run ev)
        {
            InteractiveRun.Execute();
        }

        [GlobalEvent.HandlerEvent]
        void OnShowCompleteWindow(ShowCompleteWindow ev)
        {
            InteractiveComplete.Execute();
        }

        [GlobalEvent.HandlerEvent]
        void OnReturnToMenu(ReturnToMenu ev)
        {
            ReturnToMenu.Execute();
        }

        [GlobalEvent.HandlerEvent]
        void OnUpdateProgress(UpdateProgressView ev)
        {
            // Fires only when a valid star index reports full progress; a partial report such as
            // (1, 0.5) fires nothing.
            if (ev.Star >= 0 && ev.Progress == 1f)
                StarCollect.Execute();
        }

        [GlobalEvent.HandlerEvent]
        void OnMovement(Movemenent ev)
        {
            // Nonzero directions repeated while already moving emit nothing; only a zero direction
            // emits a stop.
            if (ev.Direction != 0 && !_movementStarted)
            {
                _movementStarted = true;
                MovementStart.Execute();
            }
            else if (ev.Direction == 0 && _movementStarted)
            {
                // A zero received while already stopped also emits nothing, so several releases in
                // a row give one stop.
                _movementStarted = false;
                MovementStop.Execute();
            }
        }

        [GlobalEvent.HandlerEvent]
        void OnInteractiveStart(GameApp.MessageInterface.GamePlay.Interactive.Start ev)
        {
            if (_engineNotStarted)
            {
                InteractiveStarted.Execute();
                _engineNotStarted = false;
            }
        }

        [GlobalEvent.HandlerEvent]
        void OnCutSceneMovement(CutSceneMovement ev)
        {
            // This skips _movementStarted, so a cutscene stop does not reset player movement
            // state, and a cutscene start can fire MovementStart while the player is already
            // moving.
            if (ev.State)
                MovementStart.Execute();
            else
                MovementStop.Execute();
        }

        public void Dispose()
        {
            Evrofen.MonoBehaviourSingleton<GlobalEvent>.Instance.Unsubscribe(this);
        }
    }
}
