// Stand-in for the phone's screen and the person in front of it: what a dialog, a toast, a
// launched URI or a notification would show is printed here, and what the person would answer
// (a prompt, a file pick, a fingerprint) is read from standard input. The device stand-in's
// text screen and the library stand-ins all go through this one class.
using System;

namespace DeviceStandIn
{
    public static class DeviceConsole
    {
        /// <summary>Where printed lines go; the text screen or a test may replace it.</summary>
        public static Action<string> Output { get; set; } = Console.WriteLine;

        /// <summary>Reads one answer line; null when the input has ended.</summary>
        public static Func<string> Input { get; set; } = Console.ReadLine;

        public static void Print(string text) => Output?.Invoke(text);

        /// <summary>Shows the question and reads the person's answer.</summary>
        public static string Ask(string question)
        {
            Print(question);
            return Input?.Invoke();
        }
    }
}
