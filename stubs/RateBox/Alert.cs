// Stand-in for PaperPlaneTools' alert types (Alert, IAlertPlatformAdapter), which cannot be had here: the prompt that
// the rate box hands to a custom window, with an action per button.
using System;

namespace PaperPlaneTools
{
    public class Alert
    {
        public class Button
        {
            public Button(string title, Action handler)
            {
                Title = title;
                Handler = handler;
            }

            public string Title;
            public Action Handler;
        }

        public string Title;
        public string Message;

        /// <summary>Rate; null when the prompt has no such button.</summary>
        public Button PositiveButton;

        /// <summary>Later; null when the prompt has no such button.</summary>
        public Button NeutralButton;

        /// <summary>Never; null when the prompt has no such button.</summary>
        public Button NegativeButton;
    }

    /// <summary>A window that shows the rate box's alert in place of the platform's dialog.</summary>
    public interface IAlertPlatformAdapter
    {
        void Show(Alert alert);
        void Dismiss();
        void HandleEvent(string name, string value);
        void SetOnDismiss(Action action);
    }
}
