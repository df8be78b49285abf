/*
 * Plays the level's intro timeline and signals the rest of the level when it is done. StartIntro
 * fades the overlay out. If the SkipIntro setting is on, it hides the intro and fires Complete at
 * once. Otherwise it plays the PlayableDirector, then after IntroPauseTime pauses it and raises
 * BuildObjectInfo. BuildObjectInfoComplete resumes playback and waits out the remaining time. It
 * then raises IntroComplete and finishes behind an InOut fade. SkipIntro stops playback and ends
 * through the same fade.
 */
using static GameApp.MessageInterface.GamePlay;
using static GameApp.MessageInterface.GamePlay.Intro;
using Evrofen;
using DorvoRix;
using static MelriRa.Utils;
using System;
using UnityEngine.Playables;
using Task = MelriRa.TaskManager.Task;
using static GameApp;
using UnityEngine;

namespace MelriRa
{
    [ElementDefinition(Name = "Intro Controller", Path = "_MelriRa/Build with Leo/GamePlay", Tooltip = "introduction controller")]
    public class IntroController : Element, IDisposable
    {
        public INPUT_POINT StartIntro = new INPUT_POINT();
        public INPUT_POINT SkipIntro = new INPUT_POINT();

        public OUTPUT_POINT PreviewBuildObject = new OUTPUT_POINT();
        public OUTPUT_POINT Complete = new OUTPUT_POINT();

        public VARIABLE_LINK<string> SettingName = new VARIABLE_LINK<string>();
        public VARIABLE_LINK<VSObject> IntroObject = new VARIABLE_LINK<VSObject>();

        /// <summary>
        /// The setting name actually read comes from the SettingName link.
        /// </summary>
        public string LevelSettingName;

        private TaskManager _taskManager = new TaskManager();

        private PlayableDirector _playebleDirector;

        /// <summary>
        /// This is the timeline time at which the intro pauses for the build object info, and it is
        /// read from the level setting.
        /// </summary>
        private float _pauseTime;

        public IntroController()
        {
        }

        public override void Constructor()
        {
            this.StartIntro.Handler = this.StartIntroHandler;
            this.SkipIntro.Handler = this.SkipIntroHandler;

            GlobalEvent.Instance.Subscribe(this);
        }

        private void StartIntroHandler()
        {
            Setting gameplaySetting = SingletonElement<SettingDB>.Instance["GameplaySetting"];
            bool skipIntro = gameplaySetting.GetParamterValue<bool>("SkipIntro");

            // The overlay fades out over 1 second on both branches, before the skip check.
            GlobalEvent.BaseEvent<GameplayGUILogic.MessageInterface.FadeScreen>.Call(new GameplayGUILogic.MessageInterface.FadeScreen(GameplayGUILogic.MessageInterface.FadeScreen.FadeTypeEnum.Out, 1));

            if (skipIntro == true)
            {
                this.IntroObject.Value.Get<GameObject>().SetActive(false);
                this.Complete.Execute();
            }
            else
            {
                Setting levelSetting = SingletonElement<SettingDB>.Instance[this.SettingName.Value];
                this._pauseTime = levelSetting.GetParamterValue<float>("IntroPauseTime");
                this._playebleDirector = this.IntroObject.Value.Get<GameObject>().GetComponent<PlayableDirector>();

                GlobalEvent.BaseEvent<Start>.Call();

                this._playebleDirector.Play();

                // With a pause time of 0 or less, the timeline plays through without pausing or
                // raising BuildObjectInfo.
                if (this._pauseTime > 0)
                {
                    this._taskManager.AddTask(new WaitForSeconds(this._pauseTime), () =>
                    {
                        this._playebleDirector.Pause();
                        GlobalEvent.BaseEvent<GameApp.MessageInterface.GamePlay.Intro.BuildObjectInfo>.Call();
                    });
                }
            }
        }

        [GlobalEvent.HandlerEvent]
        private void OnBuildOBjectInfoComplete(GameApp.MessageInterface.GamePlay.Intro.BuildObjectInfoComplete ev)
        {
            this._playebleDirector.Resume();

            // The remaining wait is the timeline duration minus the pause point. For example, a
            // 12-second timeline paused at 5 waits 7 more seconds.
            this._taskManager.AddTask(new WaitForSeconds((float)this._playebleDirector.duration - this._pauseTime), () =>
            {
                GlobalEvent.BaseEvent<GameApp.MessageInterface.GamePlay.IntroComplete>.Call();
                GlobalEvent.BaseEvent<GameplayGUILogic.MessageInterface.FadeScreen>.Call(new GameplayGUILogic.MessageInterface.FadeScreen(GameplayGUILogic.MessageInterface.FadeScreen.FadeTypeEnum.InOut, 1, delegate ()
                {
                    this.IntroObject.Value.Get<GameObject>().SetActive(false);
                    this.Complete.Execute();
                }));
            });
        }

        private void SkipIntroHandler()
        {
            // Skipped is raised first, so listeners such as the voice indicator react before
            // playback stops.
            GlobalEvent.BaseEvent<Skipped>.Call();
            this._playebleDirector.Stop();
            // Clearing drops the pending pause or finish wait, so neither fires after the skip.
            this._taskManager.Clear();

            GlobalEvent.BaseEvent<GameplayGUILogic.MessageInterface.FadeScreen>.Call(new GameplayGUILogic.MessageInterface.FadeScreen(GameplayGUILogic.MessageInterface.FadeScreen.FadeTypeEnum.InOut, 1, delegate ()
            {
                this.IntroObject.Value.Get<GameObject>().SetActive(false);
                this.Complete.Execute();
            }));
        }

        public void Dispose()
        {
            GlobalEvent.Instance.Unsubscribe(this);
        }
    }
}
