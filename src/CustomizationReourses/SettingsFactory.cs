using System.IO;
using System.Reflection;

namespace DrariBex.CustomizationReourses
{
    /// <summary>
    /// Hands out the settings of the running program.
    /// </summary>
    internal static class SettingsFactory
    {
        /// <summary>
        /// The settings of the running program, created once.
        /// </summary>
        public static Settings CurrentSettings { get; } = new Settings();
    }

    /// <summary>
    /// Settings of the running program.
    /// </summary>
    internal class Settings
    {
        /// <summary>
        /// The running program's executable file name without its extension.
        /// </summary>
        public string AppExcuteFileName { get; } = Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().Location);
    }
}
