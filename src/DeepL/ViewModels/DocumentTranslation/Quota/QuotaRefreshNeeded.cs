/*
 * An immutable message holding one login flag, set once at construction.
 */
namespace DeepL.ViewModels.DocumentTranslation.Quota
{
    internal sealed class QuotaRefreshNeeded
    {
        public bool IsLoggedIn { get; }

        public QuotaRefreshNeeded(bool isLoggedIn)
        {
            IsLoggedIn = isLoggedIn;
        }
    }
}
