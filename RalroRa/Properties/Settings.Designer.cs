namespace RalroRa.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "15.5.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("\r\n        var username=\'{uid}\';\r\n        var password=\'{pwd}\';\r\n        var callFlag=\'{c" +
            "flag}\';\r\n        var wsPort=\'{wsport}\';\r\n        var sipAcc=\'{sipAcc}\';\r\n        var " +
            "sipPass=\'{sipPass}\';\r\n        var sipPort=\'{sipPort}\';\r\n        var webrtc=\'{webrtc}" +
            "\';\r\n        var rtcServer=\'{rtcServer}\';\r\n        $(\'#thisBody\').attr(\"sysPass\",p" +
            "assword);\r\n        $(\'#thisBody\').attr(\"flag\",\"plug\");\r\n        $(\'#thisBody\').attr" +
            "(\"sysUser\",username);\r\n        $(\'#thisBody\').attr(\"callRecordFlag\",callFlag);\r\n   " +
            "     $(\'#thisBody\').attr(\"wsPort\",wsPort);\r\n        $(\'#thisBody\').attr(\"sipAcc\",sipAc" +
            "c);\r\n        $(\'#thisBody\').attr(\"sipPass\",sipPass);\r\n        $(\'#thisBody\').attr(\"sipP" +
            "ort\",sipPort);\r\n        $(\'#thisBody\').attr(\"webrtc\",webrtc);\r\n        $(\'#thisBody" +
            "\').attr(\"rtcServer\",rtcServer);\r\n        try{\r\n        setTimeout(function(){ initW" +
            "ebSocket();},1000);\r\n        }\r\n        catch (e){\r\n        alert(e);\r\n        }\r\n      " +
            "")]
        public string AutoLoginJS {
            get {
                return ((string)(this["AutoLoginJS"]));
            }
        }
    }
}
