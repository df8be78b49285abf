using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// What a person would see, printed beside the log: a window when it opens or closes, and a text when it changes.
    /// Nothing is rendered here, so this is the screen.
    /// </summary>
    public static class ScreenLog
    {
        private static readonly Dictionary<int, bool> _windows = new Dictionary<int, bool>();
        private static readonly Dictionary<int, string> _texts = new Dictionary<int, string>();

        public static void Start()
        {
            EngineLoop.FrameEnded += Print;
        }

        private static void Print()
        {
            foreach (var window in UnityEngine.Object.FindObjectsOfType<CanvasGroup>())
            {
                var open = window.alpha >= 1f && window.interactable;
                bool wasOpen;
                if (_windows.TryGetValue(window.GetInstanceID(), out wasOpen) ? wasOpen != open : open)
                {
                    Console.WriteLine("[Screen] " + window.name + (open ? " opened" : " closed"));
                }
                _windows[window.GetInstanceID()] = open;
            }
            foreach (var text in UnityEngine.Object.FindObjectsOfType<Text>())
            {
                string shown;
                if (!_texts.TryGetValue(text.GetInstanceID(), out shown) || shown != text.text)
                {
                    Console.WriteLine("[Screen] " + text.transform.parent.name + "/" + text.name + ": \"" + text.text + "\"");
                }
                _texts[text.GetInstanceID()] = text.text;
            }
        }
    }
}
