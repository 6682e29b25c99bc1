using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Resources;

namespace LorleRix
{
	[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0"), DebuggerNonUserCode]
	public sealed class ImageResources
	{
		private static ResourceManager resourceManager;

		private static CultureInfo resourceCulture;

		internal ImageResources()
		{
		}

		public static ResourceManager GetResourceManager()
		{
			if (ImageResources.resourceManager == null)
			{
				ImageResources.resourceManager = new ResourceManager("LorleRix.netoptions", typeof(ImageResources).Assembly);
			}

			return ImageResources.resourceManager;
		}

		public static CultureInfo GetResourceCulture()
		{
			return ImageResources.resourceCulture;
		}

		public static void SetResourceCulture(CultureInfo culture)
		{
			ImageResources.resourceCulture = culture;
		}

		public static Bitmap GetSaveImage()
		{
			return (Bitmap)ImageResources.GetResourceManager().GetObject("SaveicoN", ImageResources.resourceCulture);
		}

		public static Bitmap GetPrint16Image()
		{
			return (Bitmap)ImageResources.GetResourceManager().GetObject("Print_16x16", ImageResources.resourceCulture);
		}

		public static Bitmap GetCancelImage()
		{
			return (Bitmap)ImageResources.GetResourceManager().GetObject("Apply_16x16", ImageResources.resourceCulture);
		}

		public static Bitmap GetOkImage()
		{
			return (Bitmap)ImageResources.GetResourceManager().GetObject("close_16x16", ImageResources.resourceCulture);
		}

		public static Icon GetApplicationIcon()
		{
			return (Icon)ImageResources.GetResourceManager().GetObject("贂", ImageResources.resourceCulture);
		}

		public static Bitmap GetPrintImage()
		{
			return (Bitmap)ImageResources.GetResourceManager().GetObject("print", ImageResources.resourceCulture);
		}

		public static Bitmap GetFilesImage()
		{
			return (Bitmap)ImageResources.GetResourceManager().GetObject("files", ImageResources.resourceCulture);
		}

		public static Bitmap GetDisplayImage()
		{
			return (Bitmap)ImageResources.GetResourceManager().GetObject("displayN", ImageResources.resourceCulture);
		}
	}
}
