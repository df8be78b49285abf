/*
 * Runs a window that fades in and out by tweening the alpha of a CanvasGroup. Start gets that
 * CanvasGroup and makes an optional Area click close the window. It then calls the PrepareWidgets
 * and LocalizationSubscribe hooks and registers the instance with GlobalEvent. OpenWindow and
 * CloseWindow add their tweens to windowTaskManager and change input flags and isVisible only when
 * a tween ends. Dispose undoes the localization and event subscriptions made in Start.
 */
using System;
using Evrofen;
using Evrofen.Logging;
using DorvoRix;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;

namespace MelriRa
{
    public abstract class AbstractWindowElement : Element, IDisposable
    {
        [Header("Window Container")]
        [ViewInDiagram]
        public VSObject Window;
        public VSObject Area;

        /// <summary>
        /// Open fires when the fade-in ends and Close when the fade-out ends, not when the calls
        /// start.
        /// </summary>
        public OUTPUT_POINT Open = new OUTPUT_POINT();
        public OUTPUT_POINT Close = new OUTPUT_POINT();

        [Header("Effect Paramters")]
        [ViewInDiagram]
        public float OpenTime = 0.25f;
        [ViewInDiagram]
        public float CloseTime = 0.25f;

        /// <summary>
        /// The open and close tweens are both added to this one manager.
        /// </summary>
        protected TaskManager windowTaskManager = new TaskManager();

        protected CanvasGroup window;

        /// <summary>
        /// This turns true only when the fade-in finishes and false only when the fade-out
        /// finishes, so during a tween it still reports the earlier state.
        /// </summary>
        protected bool isVisible = false;

        /// <summary>
        /// Subclasses set these from the show event. openedFeedback runs before the window is
        /// activated, and closedFeedback runs last, after the caller's close completion.
        /// </summary>
        protected Action openedFeedback;
        protected Action closedFeedback;

        [ExecuteOrder(Order = -2)]
        protected virtual void Start()
        {
            // The Window object has to carry a CanvasGroup, because every later alpha and input
            // change goes through this reference.
            window = Window.Get<GameObject>().GetComponent<CanvasGroup>();
            var area = Area.Get<GameObject>();
            // The click handler is registered only when Area resolves to an object, so windows
            // without a background area skip it.
            if (area != null)
                Utils.GUI.ButtonSubscribe(Area, WindowAreaClick);
            // PrepareWidgets runs before LocalizationSubscribe, so widget references cached by a
            // subclass already exist when its localization callbacks write to them.
            PrepareWidgets();
            LocalizationSubscribe();
            // Registering the instance is what lets the HandlerEvent-marked methods in subclasses
            // receive their show events.
            GlobalEvent.Instance.Subscribe(this);
        }


        protected virtual void OpenWindow(Action complete = null)
        {
            if (openedFeedback != null) openedFeedback();
            // The object is activated before the tween starts, so the fade is seen from alpha 0.
            Window.Get<GameObject>().SetActive(true);
            windowTaskManager.AddTask(Utils.Tween.Float(0, 1, OpenTime,
            (value) =>
            {
                window.alpha = value;
            }), () =>
            {
                // Interaction and raycast blocking are switched on only after the fade-in
                // finishes.
                window.interactable = true;
                window.blocksRaycasts = true;
                isVisible = true;
                Open.Execute();
                if (complete != null) complete();
            });
        }

        protected virtual void CloseWindow(Action complete = null)
        {
            // A close request made before the fade-in has ended, or made twice, does nothing
            // because isVisible is still false.
            if (!isVisible) return;
            // Interaction is turned off at once, but raycast blocking stays on until the fade
            // ends, so clicks during the fade-out are still caught by the window.
            window.interactable = false;
            windowTaskManager.AddTask(Utils.Tween.Float(1, 0, CloseTime,
            (value) =>
            {
                window.alpha = value;
            }), () =>
            {
                Window.Get<GameObject>().SetActive(false);
                isVisible = false;
                window.blocksRaycasts = false;
                Close.Execute();
                // The caller's completion runs before closedFeedback.
                if (complete != null) complete();
                if (closedFeedback != null) closedFeedback();
            });
        }

        protected virtual void LocalizationSubscribe()
        {

        }

        protected virtual void PrepareWidgets()
        {

        }

        protected virtual void LocalizationUnsubscribe()
        {

        }

        /// <summary>
        /// By default a click on Area closes the window, and subclasses may override this.
        /// </summary>
        protected virtual void WindowAreaClick()
        {
            CloseWindow();
        }

        public virtual void Dispose()
        {
            LocalizationUnsubscribe();
            GlobalEvent.Instance.Unsubscribe(this);
        }
    }
}
