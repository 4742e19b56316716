using System;

namespace DeepL.Models.DocumentTranslation
{
    public sealed record Month(int Year, int Number)
    {
        public Month(DateTimeOffset time)
            : this(time.Year, time.Month)
        {
        }
    }
}
