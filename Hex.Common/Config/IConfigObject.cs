/*
 * Typed get and set access by key to one config section; only the string and int getters take a
 * default.
 */
namespace Hex.Common.Config
{
    /// <summary>
    /// key/value view of one config section
    /// </summary>
    public interface IConfigObject
    {
        string GetString(string key, string defaultValue);
        int GetInt32(string key, int defaultValue);
        bool GetBoolean(string key);
        void SetString(string key, string value);
        void SetInt32(string key, int value);
        void SetBoolean(string key, bool value);
    }
}
