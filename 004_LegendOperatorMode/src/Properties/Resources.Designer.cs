using System.Drawing;
using System.Resources;

namespace Legend_Operator_Mode.Properties
{
    /// <summary>
    /// The program's images (Resources.resx; blank placeholders).
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new ResourceManager("Legend_Operator_Mode.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static Bitmap ico_ok => (Bitmap)ResourceManager.GetObject("ico_ok");

        internal static Bitmap ico_cancel => (Bitmap)ResourceManager.GetObject("ico_cancel");
    }
}
