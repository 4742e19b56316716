using System;

namespace DeepL.Utilities
{
    public interface IDateTimeOffsetSource
    {
        DateTimeOffset Now { get; }
        DateTimeOffset UtcNow { get; }
    }

    internal class SystemDateTimeOffsetSource : IDateTimeOffsetSource
    {
        public DateTimeOffset Now => DateTimeOffset.Now;
        public DateTimeOffset UtcNow => DateTimeOffset.UtcNow;
    }
}
