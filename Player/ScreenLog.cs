/*
 * Once Start hooks Print onto EngineLoop.FrameEnded, each frame end scans the CanvasGroups, uGUI
 * texts and ScrollSnap carousels and writes a "[Screen]" console line only where what they show
 * differs from last frame. The dictionaries, keyed by instance ID, carry that last-seen state
 * between frames, so the first frame reports every text and every open window.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// What a person would see, printed beside the log: a window when it opens or closes, a text when it changes, shows or hides,
    /// and the card that a carousel shows. Nothing is rendered here, so this is the screen.
    /// </summary>
    public static class ScreenLog
    {
        private static readonly Dictionary<int, bool> _windows = new Dictionary<int, bool>();
        private static readonly Dictionary<int, string> _texts = new Dictionary<int, string>();
        private static readonly Dictionary<int, string> _names = new Dictionary<int, string>();
        private static readonly Dictionary<int, string> _cards = new Dictionary<int, string>();

        public static void Start()
        {
            EngineLoop.FrameEnded += Print;
        }

        private static void Print()
        {
            foreach (var window in UnityEngine.Object.FindObjectsOfType<CanvasGroup>())
            {
                // A window counts as open only when fully opaque and interactable, so one halfway
                // through a fade reads as closed.
                var open = window.alpha >= 1f && window.interactable;
                bool wasOpen;
                // With no record yet, only an open window is printed, so a window first seen
                // closed stays silent; after that any change prints.
                if (_windows.TryGetValue(window.GetInstanceID(), out wasOpen) ? wasOpen != open : open)
                {
                    Console.WriteLine("[Screen] " + window.name + (open ? " opened" : " closed"));
                }
                _windows[window.GetInstanceID()] = open;
            }
            // Begins with every text seen last frame; those found now are removed, leaving the
            // ones FindObjectsOfType no longer returns to be reported hidden and forgotten.
            var hidden = new HashSet<int>(_texts.Keys);
            foreach (var text in UnityEngine.Object.FindObjectsOfType<Text>())
            {
                string shown;
                if (!_texts.TryGetValue(text.GetInstanceID(), out shown) || shown != text.text)
                {
                    Console.WriteLine("[Screen] " + Name(text) + ": \"" + text.text + "\"");
                }
                _texts[text.GetInstanceID()] = text.text;
                // The name is kept because a vanished text can no longer be asked for it.
                _names[text.GetInstanceID()] = Name(text);
                hidden.Remove(text.GetInstanceID());
            }
            foreach (var id in hidden)
            {
                Console.WriteLine("[Screen] " + _names[id] + " hidden");
                _texts.Remove(id);
            }
            foreach (var carousel in UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Extensions.ScrollSnap>())
            {
                var cards = 0;
                foreach (Transform card in carousel.GetComponent<ScrollRect>().content)
                {
                    // Only active cards count: five children with two inactive, on page index 0,
                    // give "card 1 of 3".
                    cards += card.gameObject.activeSelf ? 1 : 0;
                }
                var shows = "card " + (carousel.CurrentPage() + 1) + " of " + cards;
                string shown;
                // A carousel with no active cards prints nothing, though its state is still
                // stored.
                if (cards > 0 && (!_cards.TryGetValue(carousel.GetInstanceID(), out shown) || shown != shows))
                {
                    Console.WriteLine("[Screen] " + carousel.name + " shows " + shows);
                }
                _cards[carousel.GetInstanceID()] = shows;
            }
        }

        private static string Name(Text text)
        {
            // The parent's name tells apart labels that share a name, such as the "Text" under
            // each button.
            return text.transform.parent.name + "/" + text.name;
        }
    }
}
