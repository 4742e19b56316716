using System.Diagnostics;

namespace DeepL.Utilities.Process
{
    public static class ProcessHelper
    {
        public static void OpenFile(string path)
        {
            System.Diagnostics.Process.Start(new ProcessStartInfo(path) { UseShellExecute = true })?.Dispose();
        }
    }
}
