using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text.Json;
using DeepL.Models.DocumentTranslation.Pdf;

namespace DeepL.Models.OptionsHandling
{
    public enum DocTransSaveFolderStrategy
    {
        SameDirecty,
        AskEverytime,
        AskOnlyNecessary
    }

    public interface IUserPreferencesHandling
    {
        DocTransSaveFolderStrategy DocTransSaveFolderStrategy { get; set; }
        string DocTransSaveFolder { get; set; }
        string DocTransLastTargetLanguage { get; set; }
        string DocTransLastGlossary { get; set; }
        PdfTranslateStrategy PdfTranslateStrategy { get; set; }
    }

    // The preferences as one JSON file in the data folder, written at each change.
    internal class UserPreferencesHandling : IUserPreferencesHandling
    {
        private readonly string path;
        private readonly Dictionary<string, JsonElement> values = new Dictionary<string, JsonElement>();

        public UserPreferencesHandling(string dataFolder)
        {
            path = Path.Combine(dataFolder, "preferences.json");
            if (File.Exists(path))
            {
                try
                {
                    values = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path));
                }
                catch (JsonException)
                {
                    // An empty or cut off file: start with the defaults.
                }
            }
        }

        public DocTransSaveFolderStrategy DocTransSaveFolderStrategy { get => Get<DocTransSaveFolderStrategy>(); set => Set(value); }
        public string DocTransSaveFolder { get => Get<string>(); set => Set(value); }
        public string DocTransLastTargetLanguage { get => Get<string>(); set => Set(value); }
        public string DocTransLastGlossary { get => Get<string>(); set => Set(value); }
        public PdfTranslateStrategy PdfTranslateStrategy { get => Get<PdfTranslateStrategy>(); set => Set(value); }

        private T Get<T>([CallerMemberName] string name = null)
        {
            lock (values)
            {
                return values.TryGetValue(name, out var value) ? value.Deserialize<T>() : default;
            }
        }

        private void Set<T>(T value, [CallerMemberName] string name = null)
        {
            lock (values)
            {
                values[name] = JsonSerializer.SerializeToElement(value);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, JsonSerializer.Serialize(values));
            }
        }
    }
}
