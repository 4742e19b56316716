/*
 * Defines the messages that view models publish; each one is a sealed record deriving from
 * Message.
 */
using DeepL.Models.Messages;

namespace DeepL.ViewModels.Messages
{
    /// <summary>
    /// Record equality compares the array by reference, not by its contents.
    /// </summary>
    public sealed record FileDropped(string[] Filepaths) : Message;

    public sealed record TranslateFile(string[] Filepaths, bool IsFromShell) : Message;

    public sealed record ChooseFileToTranslate : Message;

    public sealed record DocumentTranslateFile(string[] Filepaths) : Message;

    public sealed record OcrPdfFile(string Filepath) : Message;
}
