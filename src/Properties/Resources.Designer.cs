using System.Resources;

namespace Hardcodet.Wpf.TaskbarNotification.Properties
{
    /// <summary>
    /// Strongly typed access to the resources in Resources.resx.
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;

        /// <summary>
        /// The resource manager of this assembly's resources.
        /// </summary>
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("Hardcodet.Wpf.TaskbarNotification.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        /// The template of one IconStreams entry.
        /// </summary>
        internal static byte[] SysTrayReferenzBlock
        {
            get
            {
                return (byte[])ResourceManager.GetObject("SysTrayReferenzBlock");
            }
        }
    }
}
