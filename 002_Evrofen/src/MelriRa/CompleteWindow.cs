/*
 * Level-complete window. A ShowCompleteWindow event fades it in with a scale pop, then raises
 * Build.Complete, plays a particle effect and, after a 4.25 second wait, sets
 * _windowEffectComplete. Until that flag is set, Continue and area clicks do not close the window,
 * and a finished close clears the flag again. Return fades the screen, marks that the level screen
 * should open, and fires the Return output without closing the window.
 */
using System;
using Evrofen;
using DorvoRix;
using Evrofen.Localization;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace MelriRa
{
    [ElementDefinition(Name = "Complete Window", Path = "_MelriRa/Build with Leo/GUI/Windows", Tooltip = "complete interactive window")]
    public class CompleteWindow : AbstractWindowElement
    {
        [Header("Widgets")]
        public VSObject LevelImage;
        public VSObject ContinueButton;
        public VSObject ReturnButton;

        [Header("Effect")]
        public VSObject CompleteEffect;

        public OUTPUT_POINT Return = new OUTPUT_POINT();

        /// <summary>
        /// This flag gates closing. It is set 4.25 seconds after the fade-in ends and cleared when
        /// the fade-out ends.
        /// </summary>
        private bool _windowEffectComplete = false;

        [GlobalEvent.HandlerEvent]
        private void OnShowCompleteWindow(GameApp.MessageInterface.GUI.ShowCompleteWindow ev)
        {
            openedFeedback = ev.Opened;
            closedFeedback = ev.Closed;
            OpenWindow(() =>
            {
                GlobalEvent.BaseEvent<GameApp.MessageInterface.GamePlay.Build.Complete>.Call();
                CompleteEffect.Get<ParticleSystem>().Play();
                // The wait starts when the fade-in ends, so the window stays up for at least
                // OpenTime plus 4.25 seconds.
                TaskManager.Task.Create(new WaitForSeconds(4.25f)).Subscribe(() =>
                {
                    _windowEffectComplete = true;
                }).Start();
            });
        }

        protected override void OpenWindow(Action complete = null)
        {
            base.OpenWindow(complete);
            // The scale animation starts while the base fade-in runs.
            Utils.Animation.WidgetScaling(Window, 0.7f, 1.2f, 1.0f, 0.15f, 0.25f);
        }

        protected override void CloseWindow(Action complete = null)
        {
            // Because CloseWindow is virtual, this gate also stops the base area-click close.
            if (!_windowEffectComplete) return;
            base.CloseWindow(() =>
            {
                _windowEffectComplete = false;
                // The caller's completion runs after the flag is cleared.
                if (complete != null) complete();
            });
        }

        protected override void PrepareWidgets()
        {
            Utils.GUI.ButtonSubscribe(ContinueButton, ContinueClick);
            Utils.GUI.ButtonSubscribe(ReturnButton, ReturnClick);
            Utils.Animation.ButtonScaling(ReturnButton, 1.125f, 0.15f);
            Utils.Animation.ButtonScaling(ContinueButton, 1.125f, 0.15f);

            // The level preview is read once, during Start.
            LevelImage.Get<Image>().sprite = Singleton<GameApp>.Instance.GameInternal.CurrentLevelPreview;
        }

        private void ContinueClick()
        {
            CloseWindow();
        }

        private void ReturnClick()
        {
            GlobalEvent.BaseEvent<GameplayGUILogic.MessageInterface.ReturnToMenu>.Call();
            GlobalEvent.BaseEvent<GameplayGUILogic.MessageInterface.FadeScreen>.Call(new GameplayGUILogic.MessageInterface.FadeScreen(
                GameplayGUILogic.MessageInterface.FadeScreen.FadeTypeEnum.In, 1, () =>
                {
                    // Input is turned off only after the fade finishes, and the window itself is
                    // not closed here.
                    window.interactable = false;
                    Singleton<GameApp>.Instance.GameInternal.NeedOpenLevelScreen = true;
                    Return.Execute();
                }));
        }
    }
}
