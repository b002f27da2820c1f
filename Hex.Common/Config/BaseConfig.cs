using System;
using System.IO;

namespace Hex.Common.Config
{
    /// <summary>
    /// manage config and settings xml file
    /// </summary>
    public abstract class BaseConfig : IWatchConfig, IConfig
    {
        /// <summary>
        /// xxxConfig.xml file
        /// </summary>
        protected string m_ConfigFile;
        /// <summary>
        /// xxxSettings.xml file
        /// </summary>
        protected string m_SettingsFile;

        /// <summary>
        /// config log file changed/new event
        /// </summary>
        public event EventHandler ConfigFileChanged = null;
        /// <summary>
        /// settings log file changed/new event
        /// </summary>
        public event EventHandler SettingsFileChanged = null;

        /// <summary>
        /// on config log file is changed or new
        /// </summary>
        protected virtual void OnConfigFileChanged()
        {
            if (null != ConfigFileChanged)
            {
                ConfigFileChanged(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// on settings log file is changed or new
        /// </summary>
        protected virtual void OnSettingsFileChanged()
        {
            if (null != SettingsFileChanged)
            {
                SettingsFileChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// watch config log file or not
        /// </summary>
        public bool WatchConfigFile
        {
            get { return null != _configFileWatcher && _configFileWatcher.Enabled; }
            set {
                if (value)
                {
                    if (null == _configFileWatcher)
                    {
                        _configFileWatcher = FolderWatchHandler.StartWatching(Path.GetDirectoryName(m_ConfigFile), Path.GetFileName(m_ConfigFile), ReloadConfig);
                    }
                    else
                    {
                        _configFileWatcher.Enabled = true;
                    }
                }
                else
                {
                    if (null != _configFileWatcher)
                    {
                        _configFileWatcher.Enabled = false;
                    }
                }
            }
        }
        /// <summary>
        /// watch settings log file or not
        /// </summary>
        public bool WatchSettingsFile
        {
            get { return null != _settingsFileWatcher && _settingsFileWatcher.Enabled; }
            set
            {
                if (value)
                {
                    if (null == _settingsFileWatcher)
                    {
                        _settingsFileWatcher = FolderWatchHandler.StartWatching(Path.GetDirectoryName(m_SettingsFile), Path.GetFileName(m_SettingsFile), ReloadSettings);
                    }
                    else
                    {
                        _settingsFileWatcher.Enabled = true;
                    }
                }
                else
                {
                    if (null != _settingsFileWatcher)
                    {
                        _settingsFileWatcher.Enabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// default constructor, control/config xml file's name prefix
        /// </summary>
        public BaseConfig():this(Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config"), "config.xml")
            , Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config"), "settings.xml"))
        {
        }

        /// <summary>
        /// constructor, control/config xml file's name prefix
        /// </summary>
        /// <param name="prefixName">control/config xml file's name prefix</param>
        public BaseConfig(string prefixName):this(Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config"), prefixName+"Config.xml")
            , Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config"), prefixName + "Settings.xml"))
        {
        }

        /// <summary>
        /// when settings file is not saved by self, auto refresh
        /// </summary>
        private bool m_IsSaveBySelf = false;
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="configFile">config xml file</param>
        /// <param name="settingsFile">settings xml file</param>
        public BaseConfig(string configFile, string settingsFile)
        {
            string configDir = Path.GetDirectoryName(configFile);
            string settingsDir = Path.GetDirectoryName(settingsFile);
            if (!Directory.Exists(configDir))
            {
                Directory.CreateDirectory(configDir);
            }
            if(!Directory.Exists(settingsDir))
            {
                Directory.CreateDirectory(settingsDir);
            }
            m_ConfigFile = Path.GetFullPath(configFile);
            m_SettingsFile = Path.GetFullPath(settingsFile);
            WatchSettingsFile = true;
        }

        private FolderWatchHandler _configFileWatcher = null;
        private FolderWatchHandler _settingsFileWatcher = null;

        private XmlProperties m_Config;
        private XmlProperties m_Settings;
        /// <summary>
        /// get config xml file data 
        /// </summary>
        public XmlProperties Config
        {
            get
            {
                if (null == m_Config)
                {
                    LoadConfig();
                }
                return m_Config;
            }
        }
        /// <summary>
        /// get settings xml file data
        /// </summary>
        public XmlProperties Settings
        {
            get
            {
                if (null == m_Settings)
                {
                    LoadSettings();
                }
                return m_Settings;
            }
        }
        /// <summary>
        /// load config xml file
        /// </summary>
        private void LoadConfig()
        {
            if (File.Exists(m_ConfigFile))
            {
                m_Config = XmlProperties.Load(m_ConfigFile);
            }
            else
            {
                m_Config = new XmlProperties();
            }
        }
        /// <summary>
        /// reload config xml file
        /// </summary>
        /// <param name="state"></param>
        private void ReloadConfig(object state)
        {
            LoadConfig();
            OnConfigFileChanged();
        }
        /// <summary>
        /// load settings
        /// </summary>
        private void LoadSettings()
        {
            if (File.Exists(m_SettingsFile))
            {
                m_Settings = XmlProperties.Load(m_SettingsFile);
            }
            else
            {
                m_Settings = new XmlProperties();
            }
        }
        /// <summary>
        /// reload settings xml file
        /// </summary>
        /// <param name="state"></param>
        private void ReloadSettings(object state)
        {
            if (!m_IsSaveBySelf)
            {
                LoadSettings();
                OnSettingsFileChanged();
            }
        }
        /// <summary>
        /// get config value from config.xml file it has type(boolean)="true"
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key">paramname</param>
        /// <param name="defaultValue">default value</param>
        /// <returns></returns>
        /// if found boolean <paramname type(boolean)="true">value</paramname> type convert to T'type true
        /// if not found, print log to info, return default value
        public T GetConfig<T>(string key, T defaultValue)
        {
            return Config.Get<T>(key, defaultValue);
        }
        /// <summary>
        /// get XmlProperties type propertties from config.xml file
        /// </summary>
        /// <param name="key">paramname</param>
        /// <returns>if not as found paramname return empty XmlProperties</returns>
        public XmlProperties GetConfig(string key)
        {
            return Config.Get<XmlProperties>(key, new XmlProperties());
        }

        /// <summary>
        /// get settings value from settings.xml file it has type(boolean)="true"
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key">paramname</param>
        /// <param name="defaultValue">default value</param>
        /// <returns></returns>
        /// if found boolean <paramname type(boolean)="true">value</paramname> type convert to T'type true
        /// if not found, print log to info, return default value
        public T GetSettings<T>(string key, T defaultValue)
        {
            return Settings.Get<T>(key, defaultValue);
        }
        /// <summary>
        /// get XmlProperties type propertties from settings.xml file
        /// </summary>
        /// <param name="key">paramname</param>
        /// <returns>if not as found paramname return empty XmlProperties</returns>
        public XmlProperties GetSettings(string key)
        {
            return Settings.Get<XmlProperties>(key, new XmlProperties());
        }

        /// <summary>
        /// save settings to xml file
        /// </summary>
        public void SaveSettings()
        {
            try
            {
                m_IsSaveBySelf = true;
                Settings.Save(m_SettingsFile);
            }
            finally
            {
                m_IsSaveBySelf = false;
            }
        }
    }
}
