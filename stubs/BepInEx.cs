// Stand-in for BepInEx, the plug-in loader: the plug-in attribute and the base class with its log.
using System;
using System.Diagnostics;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public BepInPlugin(string GUID, string Name, string Version) { }
    }

    public class BaseUnityPlugin
    {
        protected Logging.ManualLogSource Logger { get; } = new();
    }
}

namespace BepInEx.Logging
{
    // Writes to the trace listeners, where BepInEx writes to its log file.
    public class ManualLogSource
    {
        public void LogDebug(object data) => Trace.WriteLine("[Debug] " + data);
        public void LogInfo(object data) => Trace.WriteLine("[Info] " + data);
    }
}
