using System;
using PaintDotNet;

namespace HighlightEffect
{
    /// <summary>
    /// The host finds this through the [PluginSupportInfo] attribute on HighlightEffectPlugin.
    /// </summary>
    public class PluginSupportInfo : IPluginSupportInfo
    {
        public string Author
        {
            get
            {
                return "Sam Example";
            }
        }

        public string Copyright
        {
            get
            {
                return "Copyright © 2014 Sam Example";
            }
        }

        public string DisplayName
        {
            get
            {
                return "Highlight";
            }
        }

        public Version Version
        {
            get
            {
                // Read from the assembly that holds this class, so it changes only when that
                // assembly is built with a new version.
                return typeof(PluginSupportInfo).Assembly.GetName().Version;
            }
        }
    }
}
