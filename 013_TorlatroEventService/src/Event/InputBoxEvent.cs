/*
 * Describes a request for one line of text input: the constructor fills the prompt text, the
 * default input and an optional validator, while UserInput and Result hold the answer.
 */
using System;

namespace Torlatro.EventService.Event
{
    public enum InputBoxEventResult
    {
        OK,
        Cancel
    }

    public class InputBoxEvent : EventBase
    {
        public const string IDENTIFY = "InputBox";
        public InputBoxEvent(string title, string description, string defaultInput = "", Func<string, string> validator = null)
        {
            Title = title;
            Description = description;
            DefaultInput = defaultInput;
            Validator = validator;
            // Suggestions starts as an empty array rather than null, while Placeholder, UserInput
            // and MaxLength keep their defaults of null, null and zero.
            Suggestions = Array.Empty<string>();
        }

        public override string Identify => IDENTIFY;

        public string Title { get; set; }
        public string Description { get; set; }
        public string DefaultInput { get; set; }
        public string Placeholder { get; set; }

        public string UserInput { get; set; }
        public InputBoxEventResult Result { get; set; }

        public Func<string, string> Validator { get; set; }

        public int MaxLength { get; set; }
        public string[] Suggestions { get; set; }
    }
}
