/*
 * Drives the loading screen's progress bar from launch-stage events, then closes into the main
 * screen once the app reports it has launched. Progress is one shared 0–1 value that short
 * ChangeProgress coroutines raise in steps. The language stage adds its download progress scaled
 * by 0.45. The ads stage creeps up by 0.45 over 15 seconds, and the launch event fills whatever is
 * left. The open animation and the launch event can finish in either order. Two flags record which
 * finished first, and whichever finishes second closes the window and shows the main screen.
 */
using System;
using System.Collections;
using Evrofen;
using DorvoRix;
using UnityEngine;
using UnityEngine.UI;

using MessageInterface = GameApp.MessageInterface;

namespace MelriRa
{
	[ElementDefinition(Name = "Loading Screen", Path = "_MelriRa/Build with Leo/GUI/Screens", Tooltip = "loading screen logic")]
	public class LoadingScreen: AbstractWindowElement
	{
		[Header("Widget")]
		public VSObject ProgressContainer;
		public VSObject ProgressBar;
		public VSObject ProgressText;

		/// <summary>
		/// _windowOpened is set when the open animation ends before launch. _gameLaunched is set
		/// when launch arrives before the animation ends.
		/// </summary>
		private bool _windowOpened;
		private bool _gameLaunched;

		/// <summary>
		/// Shared by every running ChangeProgress coroutine. Each one adds its own steps, and the
		/// value is clamped to 0..1 so overlapping tasks cannot push the bar past full.
		/// </summary>
		private float _commonProgress;

		private float _prevLanguageProgress;

		private TaskManager.ITask _adsProgressTask;

		private Image _progressBar;
		private Text _progressText;
        
		private const string _progressStr = "{0}%";

		public override void Constructor()
		{
			// Stage events are tracked only before the app has launched. If it has already
			// launched, OpenWindow also hides the progress container.
			if (!Singleton<GameApp>.Instance.GameInternal.AppLaunched)
			{
				MonoBehaviourSingleton<GlobalEvent>.Instance.Subscribe<MessageInterface.LaunchProgress>(OnGameAppPrepareProgress);
			}
		}
        
		protected override void Start()
		{
			base.Start();

			OpenWindow(() =>
			{
				if (_gameLaunched)
				{
					CloseWindow();
					GlobalEvent.BaseEvent<MessageInterface.GUI.ShowMainScreen>.Call(new MessageInterface.GUI.ShowMainScreen(Singleton<GameApp>.Instance.GameInternal.NeedOpenLevelScreen));
					Singleton<GameApp>.Instance.GameInternal.NeedOpenLevelScreen = false;
				}
				else
				{
					_windowOpened = true;
				}
			});
		}

		protected override void OpenWindow(Action complete = null)
		{
			ProgressContainer.Get<GameObject>().SetActive(!Singleton<GameApp>.Instance.GameInternal.AppLaunched);
			base.OpenWindow(complete);
		}

		protected override void PrepareWidgets()
		{
			_progressBar = ProgressBar.Get<Image>();
			_progressText = ProgressText.Get<Text>();
		}

		private void OnGameAppPrepareProgress(MessageInterface.LaunchProgress ev)
		{
			switch (ev.StageType)
			{
				case MessageInterface.LaunchProgress.StageTypeEnum.Language:
					MonoBehaviourSingleton<GlobalEvent>.Instance.Subscribe<ExternalResourceManager.LoadingExternalResource>(OnLoadingExternalResource);
					break;
				case MessageInterface.LaunchProgress.StageTypeEnum.Ads:
					_adsProgressTask = TaskManager.Task.Create(AdsProgress());
					_adsProgressTask.Start();
					break;
				case MessageInterface.LaunchProgress.StageTypeEnum.Other:
					// If the ads creep task is running, it is stopped wherever it has reached.
					// Otherwise 0.45 is added over 0.15 s in its place.
					if (null != _adsProgressTask)
					{
						_adsProgressTask.Stop();
						_adsProgressTask = null;
					}
					else
					{
						TaskManager.Task.Create(ChangeProgress(0.45f, 0.15f)).Start();
					}
					break;
			}
		}

		private void OnLoadingExternalResource(ExternalResourceManager.LoadingExternalResource ev)
		{
			if (ev.IsDone)
			{
				MonoBehaviourSingleton<GlobalEvent>.Instance.Unsubscribe<ExternalResourceManager.LoadingExternalResource>(OnLoadingExternalResource);
			}

			// Only the increase since the last report is applied, scaled by 0.45. For example,
			// reports of 0.2 then 0.6 add 0.09 then 0.18. A time of 0 makes ChangeProgress apply
			// the amount in one step.
			TaskManager.Task.Create(ChangeProgress((ev.Progress - _prevLanguageProgress) * 0.45f, 0f)).Start();

			_prevLanguageProgress = ev.Progress;
		}
        
		[GlobalEvent.HandlerEvent]
		private void OnGameAppLaunched(MessageInterface.Launch ev)
		{
			var closeWindow = new Action(() =>
			{
				CloseWindow(() =>
				{
					ProgressContainer.Get<GameObject>().SetActive(false);
				});
			});

			if (_windowOpened)
			{
				// If the bar is already full, the window closes at once. Otherwise the remaining
				// amount is animated over 0.15 s, and the close and main-screen event are deferred
				// to that task's completion.
				if (Singleton<GameApp>.Instance.GameInternal.AppLaunched && _commonProgress >= 1f)
				{
					closeWindow();
					GlobalEvent.BaseEvent<MessageInterface.GUI.ShowMainScreen>.Call(new MessageInterface.GUI.ShowMainScreen(Singleton<GameApp>.Instance.GameInternal.NeedOpenLevelScreen));
					Singleton<GameApp>.Instance.GameInternal.NeedOpenLevelScreen = false;
				}
				else
				{
					TaskManager.Task.Create(ChangeProgress(1f - _commonProgress, 0.15f)).Subscribe(() =>
					{
						MonoBehaviourSingleton<GlobalEvent>.Instance.Unsubscribe<MessageInterface.LaunchProgress>(OnGameAppPrepareProgress);
                        
						closeWindow();
						GlobalEvent.BaseEvent<MessageInterface.GUI.ShowMainScreen>.Call(new MessageInterface.GUI.ShowMainScreen(Singleton<GameApp>.Instance.GameInternal.NeedOpenLevelScreen));
						Singleton<GameApp>.Instance.GameInternal.NeedOpenLevelScreen = false;
					}).Start();
				}
			}
			else
			{
				_gameLaunched = true;
			}
		}

		[GlobalEvent.HandlerEvent]
		private void OnShowLoadingScreen(MessageInterface.GUI.ShowLoadingScreen ev)
		{
			OpenWindow(ev.Opened);
		}

		private IEnumerator AdsProgress()
		{
			var t = 0f;
			var time = 15f;

			var deltaTime = 0.25f;
			// Each tick adds 0.45 / 15 * 0.25 = 0.0075. Over 60 ticks of 0.25 s this totals 0.45
			// across 15 seconds, and each tick is itself animated over 0.15 s.
			var delta = 0.45f / time * deltaTime;

			do
			{
				t = Mathf.Clamp(t + deltaTime, 0, time);
				TaskManager.Task.Create(ChangeProgress(delta, 0.15f)).Start();
				yield return new WaitForSecondsRealtime(deltaTime);
			}
			while (t < time);
		}

		private IEnumerator ChangeProgress(float delta, float time)
		{
			var t = 0f;

			// With a positive time, step is a rate per second applied every 0.025 s. For example,
			// delta 0.45 over 0.15 s gives step 3, or 6 ticks of 0.075. With time 0, t clamps back
			// to 0 after the first pass, so the loop runs once and adds the whole delta.
			var step = time > 0 ? delta / time : delta;
			var deltaTime = time > 0 ? 0.025f : 1f;

			do
			{
				t = Mathf.Clamp(t + deltaTime, 0, time);

				_commonProgress = Mathf.Clamp01(_commonProgress + step * deltaTime);
				_progressBar.fillAmount = _commonProgress;
				_progressText.text = _progressStr.Fmt(Mathf.RoundToInt(_commonProgress * 100));

				yield return new WaitForSecondsRealtime(deltaTime);
			}
			while (t < time);
		}
	}
}
