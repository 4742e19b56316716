using System;

namespace DeepL.Utilities.Logging
{
    public interface ILogger
    {
        void Warning(string messageTemplate, params object[] values);
        void Error(string messageTemplate, params object[] values);
    }

    internal class ConsoleErrorLogger : ILogger
    {
        public void Warning(string messageTemplate, params object[] values) => Write("WRN", messageTemplate, values);

        public void Error(string messageTemplate, params object[] values) => Write("ERR", messageTemplate, values);

        private static void Write(string level, string messageTemplate, object[] values)
        {
            Console.Error.WriteLine($"[{level}] {messageTemplate} {string.Join(" | ", values)}");
        }
    }
}
