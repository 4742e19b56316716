using System;

namespace DeepL.ViewModels.DocumentTranslation
{
    public static class Constants
    {
        public const int TryDeepLProDays = 30;
        /// <summary>
        /// Static readonly rather than const, since TimeSpan cannot be a compile-time constant.
        /// </summary>
        public static readonly TimeSpan PopupCloseGraceTime = TimeSpan.FromMilliseconds(150);
    }
}
