/*
 * Builds an output path for a translated document that does not clash with an existing file. It
 * appends the target culture name to the source name, then adds a numbered suffix before the
 * extension until the file system reports no existing file.
 */
using System;
using System.Text.RegularExpressions;
using System.Globalization;
using System.IO;
using DeepL.Utilities.Extensions;
using DeepL.Utilities.FileSystem;

namespace DeepL.ViewModels.DocumentTranslation
{
	internal static class DocumentTranslationHelper
	{
		/// <summary>
		/// Matches only a parenthesized number at the very end of the name, such as the "(2)" in
		/// "report de-DE (2)".
		/// </summary>
		private static readonly Regex fileNumberPattern = new Regex(@"\((\d+)\)$", RegexOptions.Compiled);

		/// <summary>
		/// Example: "report.docx" with target "de-DE" first tries "report de-DE.docx", then "report
		/// de-DE (1).docx", "(2)" and so on. The extension is added after Path.Combine so the
		/// number goes before it. An invalid name or a missing extension throws ArgumentException.
		/// </summary>
		internal static string DetermineUnusedFileName(IFileSystem fileSystem,
			string destinationFolder,
			string sourceFileName,
			CultureInfo targetLanguage)
		{
			string extension = Path.GetExtension(sourceFileName);
			string fileName = Path.GetFileNameWithoutExtension(sourceFileName) + " " + targetLanguage.Name;

			if (!fileName.IsValidFileName() || string.IsNullOrWhiteSpace(extension))
				throw new ArgumentException($"Filename {sourceFileName} is not valid");

			string currentResult = fileName;
			string result = Path.Combine(destinationFolder, currentResult) + extension;
			int count = 1;

			while (fileSystem.IsFileExists(result))
			{
				currentResult = GetModifiedFileName(currentResult, count++);
				result = Path.Combine(destinationFolder, currentResult) + extension;
			}

			return result;
		}

		private static string GetModifiedFileName(string previousFileName, int count)
		{
			// The first retry adds " (1)". Later retries replace the trailing number, so "x (1)"
			// becomes "x (2)" rather than "x (1) (2)".
			if (1 == count)
				return previousFileName + string.Format(" ({0})", count);

			return fileNumberPattern.Replace(previousFileName, match => "(" + count + ")");
		}
	}
}
