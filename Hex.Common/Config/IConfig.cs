/*
 * Contract for reading XmlProperties from a config store and a settings store, typed by key with a
 * default, and for saving the settings.
 */
namespace Hex.Common.Config
{
    /// <summary>
    /// read config and settings, save settings
    /// </summary>
    public interface IConfig
    {
        XmlProperties Config { get; }
        XmlProperties Settings { get; }
        T GetConfig<T>(string key, T defaultValue);
        XmlProperties GetConfig(string key);
        T GetSettings<T>(string key, T defaultValue);
        XmlProperties GetSettings(string key);
        void SaveSettings();
    }
}
