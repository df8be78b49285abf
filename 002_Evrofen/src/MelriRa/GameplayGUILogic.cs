/*
 * Drives the gameplay HUD from global events: the return-to-menu button, the star progress fills,
 * the voice indicator, the full-screen fade overlay and the finger tutorial hint. It also defines
 * the FadeScreen and ReturnToMenu events; IntroController raises FadeScreen and
 * InteractiveController listens for ReturnToMenu. A return starts with a button click or hardware
 * back, raises ReturnToMenu, fades the overlay in over 1 second, and only then flags the level
 * screen and fires the Return output. Constructor must run before any handler, because the
 * handlers rely on the cached button and on the star lists it fills.
 */
using static GameApp.MessageInterface.GamePlay.Interactive;
using Evrofen;
using DorvoRix;
using static MelriRa.Utils;
using System;
using System.Collections.Generic;
using Task = MelriRa.TaskManager.Task;
using UnityEngine;
using UnityEngine.UI;
using static GameApp.MessageInterface.GamePlay;
using static GameApp.MessageInterface.Analytics;
using static GameApp;
using static GameApp.GameSaveStorage;
using static GameApp.MessageInterface.GUI;
using static GameApp.MessageInterface;
using UnityEngine.Profiling;

namespace MelriRa
{
    [ElementDefinition(Name = "Gameplay GUI Logic", Path = "_MelriRa/Build with Leo/GamePlay", Tooltip = "gameplay GUI logic")]
    public sealed class GameplayGUILogic : Element, IDisposable
    {
        public abstract class MessageInterface
        {
            public sealed class FadeScreen : GlobalEvent.BaseEvent<FadeScreen>
            {
                /// <summary>
                /// In and Out each run one tween on the overlay alpha. InOut and OutIn each queue
                /// two tweens on the one task manager.
                /// </summary>
                public enum FadeTypeEnum
                {
                    In,
                    Out,
                    InOut,
                    OutIn,
                }

                /// <summary>
                /// Time is the duration of each tween in seconds. Complete may be null; the handler
                /// invokes it with a null check.
                /// </summary>
                public FadeScreen(FadeTypeEnum fadeScreenType, float time, Action complete = null)
                {
                    this.FadeType = fadeScreenType;
                    this.Time = time;
                    this.Complete = complete;
                }

                public FadeTypeEnum FadeType { get; private set; }

                public float Time { get; private set; }

                public Action Complete { get; private set; }
            }

            public sealed class ReturnToMenu : GlobalEvent.BaseEvent<ReturnToMenu>
            {
            }
        }

        [ViewInDiagram] public VSObject GUICanvas;
        [ViewInDiagram] public VSObject FadeCanvas;
        [ViewInDiagram] public VSObject ReturnButton;
        [ViewInDiagram] public VSObject Progress;
        [ViewInDiagram] public VSObject VoiceActive;

        public VSObject[] InteractiveButtonPositions;
        public VSObject FingerTutorial;

        public OUTPUT_POINT Return = new OUTPUT_POINT();

        /// <summary>
        /// One task manager runs every progress and fade tween from this element.
        /// </summary>
        private TaskManager _taskManager = new TaskManager();

        /// <summary>
        /// Both lists are filled in the same loop, so index N in either list refers to child N of
        /// Progress, which is the star number sent in UpdateProgressView.
        /// </summary>
        private List<Image> _starPersonalProgress = new List<Image>();
        private List<Animator> _starAnimators = new List<Animator>();

        /// <summary>
        /// Holds the running finger fade so a new phase event can stop it before starting another
        /// one.
        /// </summary>
        private Task _currentFingerTask;
        private Button _returnButton;

        public GameplayGUILogic()
        {
        }

        public override void Constructor()
        {
            GlobalEvent.Instance.Subscribe(this);

            Utils.GUI.ButtonSubscribe(ReturnButton, ReturnButtonClick);
            Utils.Animation.ButtonScaling(ReturnButton, 1.125f, 0.15f);

            // Cached so ReturnButtonClick can check interactable and activeInHierarchy on the actual
            // Button, which also covers its container.
            _returnButton = ReturnButton.Get<GameObject>().GetComponentInChildren<Button>();

            Transform levelProgress = Progress.Get<GameObject>().transform;
            // Each child of Progress must have a child named "Fill" with an Image. Otherwise Find
            // returns null and GetComponent throws.
            for (int i = 0; i < levelProgress.childCount; ++i)
            {
                Transform progressTransform = levelProgress.GetChild(i);
                Image imageProgress = progressTransform.Find("Fill").GetComponent<Image>();

                this._starPersonalProgress.Add(imageProgress);
                this._starAnimators.Add(progressTransform.GetComponentInChildren<Animator>());
            }

            // This handler is subscribed by delegate rather than by attribute, so it can
            // unsubscribe itself once the level is complete.
            GlobalEvent.Instance.Subscribe<Complete>(this.OnInteractiveComplete);
        }

        private void ReturnButtonClick()
        {
            // This guard turns repeated taps, or a hardware back during the fade, into no-ops. The
            // same guard applies while the button is hidden by OnFadeScreen or by the complete
            // window.
            if (this._returnButton.interactable == false || this._returnButton.gameObject.activeInHierarchy == false)
            {
                return;
            }

            // The button is disabled before any event goes out, so only the first request starts
            // the return sequence.
            this._returnButton.interactable = false;

            GlobalEvent.BaseEvent<MessageInterface.ReturnToMenu>.Call();
            // The fade-in takes 1 second. Its callback sets NeedOpenLevelScreen and fires Return
            // only after the screen is fully covered.
            GlobalEvent.BaseEvent<MessageInterface.FadeScreen>.Call(new MessageInterface.FadeScreen(MessageInterface.FadeScreen.FadeTypeEnum.In, 1, delegate
            {
                Singleton<GameApp>.Instance.GameInternal.NeedOpenLevelScreen = true;
                this.Return.Execute();
            }));
        }

        [GlobalEvent.HandlerEvent]
        private void OnHardwareBack(HardwareBack ev)
        {
            // Hardware back shares the button's guard, so it is ignored whenever the button is
            // disabled or inactive.
            this.ReturnButtonClick();
        }

        [GlobalEvent.HandlerEvent]
        private void OnBuildObjectInfo(GameApp.MessageInterface.GamePlay.Intro.BuildObjectInfo ev)
        {
            // The voice indicator stays visible from BuildObjectInfo until either
            // BuildObjectInfoComplete or Skipped arrives.
            this.VoiceActive.Get<GameObject>().SetActive(true);
        }

        [GlobalEvent.HandlerEvent]
        private void OnBuildObjectInfoComplete(GameApp.MessageInterface.GamePlay.Intro.BuildObjectInfoComplete ev)
        {
            this.VoiceActive.Get<GameObject>().SetActive(false);
        }

        [GlobalEvent.HandlerEvent]
        private void OnIntroSkipped(GameApp.MessageInterface.GamePlay.Intro.Skipped ev)
        {
            this.VoiceActive.Get<GameObject>().SetActive(false);
        }

        [GlobalEvent.HandlerEvent]
        private void OnBuildTutorialComplete(BuildTutorialComplete ev)
        {
            this.ReturnButton.Get<GameObject>().SetActive(true);
        }

        private void OnInteractiveComplete(Complete ev)
        {
            // Progress is fetched through a callback event. Nothing happens until the value
            // reaches 1, so every Complete event before that only triggers another query.
            GlobalEvent.BaseEvent<GetProgress>.Call(new GetProgress((value) =>
            {
                if (value >= 1)
                {
                    // Unsubscribing first makes the complete window open once, even if more
                    // Complete events follow.
                    GlobalEvent.Instance.Unsubscribe<Complete>(this.OnInteractiveComplete);

                    // The first callback hides the GUI canvas and return button, and the second
                    // shows them again.
                    GlobalEvent.BaseEvent<ShowCompleteWindow>.Call(new ShowCompleteWindow(delegate ()
                    {
                        this.GUICanvas.Get<GameObject>().SetActive(false);
                        this._returnButton.gameObject.SetActive(false);
                    }, delegate ()
                    {
                        this.GUICanvas.Get<GameObject>().SetActive(true);
                        this._returnButton.gameObject.SetActive(true);
                    }));
                }
            }));
        }

        [GlobalEvent.HandlerEvent]
        private void OnUpdateProgressView(UpdateProgressView ev)
        {
            // A negative Star only reveals the progress panel. Zero or above selects a star, and
            // the value must be below the number of Progress children.
            if (ev.Star < 0)
            {
                this.Progress.Get<GameObject>().SetActive(true);
            }
            else
            {
                Image imageProgress = this._starPersonalProgress[ev.Star];
                // The tween runs from the current fill to the new one over 0.25 seconds. For
                // example, a fill of 0.4 with Progress 0.7 animates 0.4 to 0.7.
                this._taskManager.AddTask(Tween.Float(imageProgress.fillAmount, ev.Progress, 0.25f, (value) =>
                {
                    imageProgress.fillAmount = value;
                }));

                // The Shown animator flag is set as soon as the event arrives, while the fill
                // tween may still be running. The check is an exact comparison with 1, so 0.999
                // does not trigger it.
                if (ev.Progress == 1)
                {
                    Animator animator = this._starAnimators[ev.Star];
                    animator.SetBool("Shown", true);
                }
            }
        }

        [GlobalEvent.HandlerEvent]
        private void OnFadeScreen(MessageInterface.FadeScreen ev)
        {
            CanvasGroup fadeCanvas = this.FadeCanvas.Get<CanvasGroup>();

            // The return button's visibility is recorded before the fade, so only a button that
            // was visible is shown again afterwards. A button that was hidden stays hidden.
            bool returnButtonState = this.ReturnButton.Get<GameObject>().activeSelf;
            if (returnButtonState)
            {
                this.ReturnButton.Get<GameObject>().SetActive(false);
            }

            // This wrapper restores the button first and then runs the caller's callback. For
            // example, the return sequence gets the button back before Return executes.
            Action complete = delegate
            {
                if (returnButtonState)
                {
                    this.ReturnButton.Get<GameObject>().SetActive(true);
                }

                ev.Complete?.Invoke();
            };

            switch (ev.FadeType)
            {
                case MessageInterface.FadeScreen.FadeTypeEnum.In:
                    // For In, input blocking is switched on before the fade starts, so clicks are
                    // stopped during and after it.
                    fadeCanvas.interactable = true;
                    fadeCanvas.blocksRaycasts = true;
                    this._taskManager.AddTask(Tween.Float(0, 1, ev.Time, (value) =>
                    {
                        fadeCanvas.alpha = value;
                    }), complete);
                    break;
                case MessageInterface.FadeScreen.FadeTypeEnum.Out:
                    // For Out, the overlay keeps blocking input until the fade ends, and then the
                    // flags are cleared before the callback.
                    this._taskManager.AddTask(Tween.Float(1, 0, ev.Time, (value) =>
                    {
                        fadeCanvas.alpha = value;
                    }), delegate
                    {
                        fadeCanvas.interactable = false;
                        fadeCanvas.blocksRaycasts = false;
                        complete();
                    });
                    break;
                case MessageInterface.FadeScreen.FadeTypeEnum.InOut:
                    // Only the first tween carries the callback. The interactable and
                    // blocksRaycasts flags are left as they were.
                    this._taskManager.AddTask(Tween.Float(0, 1, ev.Time, (value) =>
                    {
                        fadeCanvas.alpha = value;
                    }), complete);
                    this._taskManager.AddTask(Tween.Float(1, 0, ev.Time, (value) =>
                    {
                        fadeCanvas.alpha = value;
                    }));
                    break;
                case MessageInterface.FadeScreen.FadeTypeEnum.OutIn:
                    this._taskManager.AddTask(Tween.Float(1, 0, ev.Time, (value) =>
                    {
                        fadeCanvas.alpha = value;
                    }), complete);
                    this._taskManager.AddTask(Tween.Float(0, 1, ev.Time, (value) =>
                    {
                        fadeCanvas.alpha = value;
                    }));
                    break;
            }
        }

        [GlobalEvent.HandlerEvent]
        private void OnInteractiveTutorialPhase(InteractiveTutorialPhase ev)
        {
            GameObject fingerTutorial = this.FingerTutorial.Get<GameObject>();
            CanvasGroup fingerTutorialCanvasGroup = fingerTutorial.GetComponent<CanvasGroup>();

            // A true State fades the hint in from 0 to 1, and false fades it out from 1 to 0, over
            // 0.25 seconds.
            float from = ev.State ? 0 : 1;
            float to = ev.State ? 1 : 0;
            // Stopping the old task keeps two tweens from writing the same alpha. For example, a
            // hide that arrives mid-show stops the show and fades out from 1.
            if (this._currentFingerTask != null)
            {
                this._currentFingerTask.Stop();
                this._currentFingerTask = null;
            }

            this._currentFingerTask = Task.Create(Tween.Float(from, to, 0.25f, (value) =>
                {
                    fingerTutorialCanvasGroup.alpha = value;
                }));
            // The completion callback clears the field, so a finished task is never stopped later.
            this._currentFingerTask.Subscribe(() =>
                {
                    this._currentFingerTask = null;
                }).Start();

            // The hint is moved only when shown. Phase indexes InteractiveButtonPositions, so it
            // must be below that array's length.
            if (ev.State == true)
            {
                Vector3 position = this.InteractiveButtonPositions[ev.Phase].Get<Transform>().localPosition;
                fingerTutorial.transform.localPosition = position;
            }
        }

        public void Dispose()
        {
            GlobalEvent.Instance.Unsubscribe(this);
        }
    }
}
