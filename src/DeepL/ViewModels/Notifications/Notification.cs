/*
 * Carries the text of one notification as an immutable record.
 */
namespace DeepL.ViewModels.Notifications
{
    public sealed record Notification(string Text);
}
