/*
 * Exposes three bitmaps for the main window, each read by name from the assembly's embedded
 * resources through one shared ResourceManager whenever its property is read.
 */
namespace SilverToolSync.Properties
{
    /// <summary>
    /// Images de la fenêtre principale, lues dans Resources.resx.
    /// </summary>
    internal class Resources
    {
        /// <summary>
        /// The base name must match the embedded resources built from Resources.resx, or each
        /// GetObject call throws MissingManifestResourceException.
        /// </summary>
        private static System.Resources.ResourceManager resourceManager = new System.Resources.ResourceManager("SilverToolSync.Properties.Resources", typeof(Resources).Assembly);

        internal static System.Drawing.Bitmap Synchronize3
        {
            get { return (System.Drawing.Bitmap)resourceManager.GetObject("Synchronize3"); }
        }

        internal static System.Drawing.Bitmap Media_Stop
        {
            get { return (System.Drawing.Bitmap)resourceManager.GetObject("Media_Stop"); }
        }

        internal static System.Drawing.Bitmap logo_silvertool
        {
            get { return (System.Drawing.Bitmap)resourceManager.GetObject("logo_silvertool"); }
        }
    }
}
