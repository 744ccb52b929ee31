// The phone's stand-in (a console platform for Xamarin.Forms, not a real device):
// a dialog the phone shows over the app: DisplayAlert, DisplayActionSheet,
// or the list a Picker / TimePicker opens when tapped. It waits for Phone.Answer.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Host
{
    public enum AlertKind
    {
        Alert,
        ActionSheet,
        Prompt,
        Picker,
    }

    public sealed class Alert
    {
        readonly Func<string, bool> _resolve;

        internal Alert(AlertKind kind, string title, string message, IEnumerable<string> buttons, Func<string, bool> resolve,
            string cancel = null, string placeholder = null, string initialValue = null)
        {
            Kind = kind;
            Title = title;
            Message = message;
            Buttons = (buttons ?? Enumerable.Empty<string>()).Where(b => b != null).ToList();
            Cancel = cancel;
            Placeholder = placeholder;
            InitialValue = initialValue;
            _resolve = resolve;
        }

        public AlertKind Kind { get; }

        public string Title { get; }

        public string Message { get; }

        /// <summary>The buttons in the order they are numbered (1-based) on screen.</summary>
        public IReadOnlyList<string> Buttons { get; }

        public string Cancel { get; }

        /// <summary>For prompts: the text box's placeholder and starting text.</summary>
        public string Placeholder { get; }

        public string InitialValue { get; }

        public bool IsAnswered { get; private set; }

        /// <summary>Gives the answer to the app. Returns false when the answer fits no button.</summary>
        internal bool Resolve(string answer)
        {
            if (IsAnswered)
                return true;
            if (!_resolve(answer))
                return false;
            IsAnswered = true;
            return true;
        }

        /// <summary>The button that a typed answer names: its 1-based number, or its text.</summary>
        internal string MatchButton(string answer)
        {
            if (answer == null)
                return null;
            var trimmed = answer.Trim();
            if (int.TryParse(trimmed, out int number) && number >= 1 && number <= Buttons.Count
                && !Buttons.Contains(trimmed))
                return Buttons[number - 1];
            return Buttons.FirstOrDefault(b => b == trimmed)
                ?? Buttons.FirstOrDefault(b => string.Equals(b.Trim(), trimmed, StringComparison.OrdinalIgnoreCase));
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            string kind;
            switch (Kind)
            {
                case AlertKind.ActionSheet: kind = "ACTION SHEET"; break;
                case AlertKind.Prompt: kind = "PROMPT"; break;
                case AlertKind.Picker: kind = "CHOOSE"; break;
                default: kind = "ALERT"; break;
            }
            sb.Append("*** ").Append(kind);
            if (!string.IsNullOrEmpty(Title))
                sb.Append(": ").Append(Title);
            sb.AppendLine(" ***");
            if (!string.IsNullOrEmpty(Message))
                sb.AppendLine("    " + Message.Replace("\r\n", "\n").Replace("\n", "\n    "));
            if (Kind == AlertKind.Prompt)
            {
                var hint = string.IsNullOrEmpty(Placeholder) ? "" : " (" + Placeholder + ")";
                sb.AppendLine($"    type the text{hint}, or \"{Cancel}\" to cancel");
                if (!string.IsNullOrEmpty(InitialValue))
                    sb.AppendLine("    current: " + InitialValue);
            }
            else
            {
                for (int i = 0; i < Buttons.Count; i++)
                    sb.AppendLine($"    [{i + 1}] {Buttons[i]}");
            }
            return sb.ToString().TrimEnd('\n', '\r');
        }
    }
}
