using System;

namespace Hex.Common.Config
{
    /// <summary>
    /// watch config and settings xml file
    /// </summary>
    public interface IWatchConfig
    {
        event EventHandler ConfigFileChanged;
        event EventHandler SettingsFileChanged;
        bool WatchConfigFile { get; set; }
        bool WatchSettingsFile { get; set; }
    }
}
