/*
 * Shows the intro skip UI. At start it asks for the level state. If the intro was already shown it
 * enables skipping at once; otherwise it waits for the first BuildObjectInfo, which the intro
 * raises at its pause point. Enabling fades the UI canvas group in over 0.5 seconds while the skip
 * button pulses. After the fade, the canvas takes input and the button click stops the pulsing,
 * hides the button and fires SkipClick.
 */
using System;
using static GameApp.GameSaveStorage;
using static GameApp.MessageInterface.GamePlay;
using static GameApp.MessageInterface.GamePlay.Intro;
using Evrofen;
using DorvoRix;
using static MelriRa.Utils;
using UnityEngine;
using UnityEngine.UI;
using Task = MelriRa.TaskManager.Task;

namespace MelriRa
{
    [ElementDefinition(Name = "Intro GUI Logic", Path = "_MelriRa/Build with Leo/GamePlay", Tooltip = "intro GUI logic")]
    public class IntroGUILogic : Element
    {
        public VSObject UI;
        public VSObject SkipButton;

        public OUTPUT_POINT SkipClick = new OUTPUT_POINT();

        public IntroGUILogic()
        {
        }

        [ExecuteOrder(Order = -1)]
        private void Start()
        {
            GlobalEvent.BaseEvent<GetLevelState>.Call(new GetLevelState((levelData) =>
            {
                if (levelData.IntroWasShowed == true)
                {
                    this.SkipActivate();
                }
                else
                {
                    GlobalEvent.Instance.Subscribe<BuildObjectInfo>(this.OnBuildInfoObject);
                }
            }));
        }
        
        private void OnBuildInfoObject(BuildObjectInfo ev)
        {
            this.SkipActivate();
            // The handler unsubscribes after its first use, so a later BuildObjectInfo does not
            // activate skipping again.
            GlobalEvent.Instance.Unsubscribe<BuildObjectInfo>(this.OnBuildInfoObject);
        }

        private void SkipActivate()
        {
            CanvasGroup canvasGroup = this.UI.Get<CanvasGroup>();

            TaskManager skipButtonPulsationTaskManager = Utils.Animation.ButtonPulsation(this.SkipButton, 1.15f, 0.5f);
            Task.Create(Utils.Tween.Float(0, 1, 0.5f, (value) =>
            {
                canvasGroup.alpha = value;
            })).Subscribe(() =>
            {
                canvasGroup.interactable = true;
                canvasGroup.blocksRaycasts = true;

                Utils.GUI.ButtonSubscribe(this.SkipButton, delegate ()
                {
                    // Clearing the returned task manager stops the pulsation started above.
                    skipButtonPulsationTaskManager.Clear();
                    this.SkipButton.Get<GameObject>().SetActive(false);
                    this.SkipClick.Execute();
                });
            }).Start();
        }
    }
}
