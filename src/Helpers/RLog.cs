/*
 * Writes one error line to the console, with the message before the tag.
 */
using System;

namespace CalnoRo.Helpers
{
    public static class RLog
    {
        public static void RLogError(string tag, string message)
        {
            Console.WriteLine("ERROR " + message + " " + tag);
        }
    }
}
