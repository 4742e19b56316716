using DeepL.Models.Messages;

namespace DeepL.Models.DocumentTranslation.Messages
{
    public sealed record DocumentTranslationCompleted(Document Document, long? TranslatedCharacterCount, long? ElapsedTranslationTimeMillis) : Message;
}
