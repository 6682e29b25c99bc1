using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Resources;

[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
[DebuggerNonUserCode]
internal sealed class ResourceBitmaps
{
	private static System.Resources.ResourceManager resourceMan;
	private static CultureInfo resourceCulture;

	internal ResourceBitmaps()
	{
	}

	internal static System.Resources.ResourceManager ResourceManager()
	{
		if (resourceMan == null)
		{
			resourceMan = new System.Resources.ResourceManager($"STRING.{218836368}", typeof(ResourceBitmaps).Assembly);
		}
		return resourceMan;
	}

	internal static CultureInfo GetCulture()
	{
		return resourceCulture;
	}

	internal static void SetCulture(CultureInfo culture)
	{
		resourceCulture = culture;
	}

	internal static Bitmap Bitmap01()
	{
		return (Bitmap)ResourceManager().GetObject($"STRING.{218836463}", resourceCulture);
	}

	internal static Bitmap Bitmap02()
	{
		return (Bitmap)ResourceManager().GetObject($"STRING.{218836476}", resourceCulture);
	}

	internal static Bitmap Bitmap03()
	{
		return (Bitmap)ResourceManager().GetObject($"STRING.{218836429}", resourceCulture);
	}

	internal static Bitmap Bitmap04()
	{
		return (Bitmap)ResourceManager().GetObject($"STRING.{218836434}", resourceCulture);
	}

	internal static Bitmap Bitmap05()
	{
		return (Bitmap)ResourceManager().GetObject($"STRING.{218836527}", resourceCulture);
	}

	internal static Bitmap Bitmap06()
	{
		return (Bitmap)ResourceManager().GetObject($"STRING.{218836491}", resourceCulture);
	}

	internal static Bitmap FailIcon()
	{
		return (Bitmap)ResourceManager().GetObject($"STRING.{218836585}", resourceCulture);
	}

	internal static Bitmap CancelIcon()
	{
		return (Bitmap)ResourceManager().GetObject($"STRING.{218836581}", resourceCulture);
	}

	internal static Bitmap Bitmap09()
	{
		return (Bitmap)ResourceManager().GetObject($"STRING.{218836554}", resourceCulture);
	}

	internal static Bitmap OkIcon()
	{
		return (Bitmap)ResourceManager().GetObject($"STRING.{218836549}", resourceCulture);
	}

	internal static Bitmap Bitmap11()
	{
		return (Bitmap)ResourceManager().GetObject($"STRING.{218836566}", resourceCulture);
	}

	internal static Bitmap Bitmap12()
	{
		return (Bitmap)ResourceManager().GetObject($"STRING.{218836647}", resourceCulture);
	}

	internal static Bitmap Bitmap13()
	{
		return (Bitmap)ResourceManager().GetObject($"STRING.{218836662}", resourceCulture);
	}

	internal static Bitmap PassIcon()
	{
		return (Bitmap)ResourceManager().GetObject($"STRING.{218836634}", resourceCulture);
	}

	internal static Bitmap PendingIcon()
	{
		return (Bitmap)ResourceManager().GetObject($"STRING.{218836715}", resourceCulture);
	}

	internal static Bitmap RunningIcon()
	{
		return (Bitmap)ResourceManager().GetObject($"STRING.{218836731}", resourceCulture);
	}

	internal static Bitmap WarningIcon()
	{
		return (Bitmap)ResourceManager().GetObject($"STRING.{218836686}", resourceCulture);
	}

	internal static Bitmap Bitmap18()
	{
		return (Bitmap)ResourceManager().GetObject($"STRING.{218836700}", resourceCulture);
	}

	internal static Bitmap Bitmap19()
	{
		return (Bitmap)ResourceManager().GetObject($"STRING.{218836799}", resourceCulture);
	}

	internal static Bitmap Bitmap20()
	{
		return (Bitmap)ResourceManager().GetObject($"STRING.{218836748}", resourceCulture);
	}

	internal static Bitmap Bitmap21()
	{
		return (Bitmap)ResourceManager().GetObject($"STRING.{218836753}", resourceCulture);
	}

	internal static Bitmap Bitmap22()
	{
		return (Bitmap)ResourceManager().GetObject($"STRING.{218836839}", resourceCulture);
	}

	internal static Bitmap Bitmap23()
	{
		return (Bitmap)ResourceManager().GetObject($"STRING.{218836809}", resourceCulture);
	}

	internal static Bitmap Bitmap24()
	{
		return (Bitmap)ResourceManager().GetObject($"STRING.{218836820}", resourceCulture);
	}

	internal static Bitmap Bitmap25()
	{
		return (Bitmap)ResourceManager().GetObject($"STRING.{218836919}", resourceCulture);
	}

	internal static Bitmap Bitmap26()
	{
		return (Bitmap)ResourceManager().GetObject($"STRING.{218836894}", resourceCulture);
	}

	internal static Bitmap Bitmap27()
	{
		return (Bitmap)ResourceManager().GetObject($"STRING.{218836961}", resourceCulture);
	}

	internal static Bitmap Bitmap28()
	{
		return (Bitmap)ResourceManager().GetObject($"STRING.{218836981}", resourceCulture);
	}

	internal static Bitmap Bitmap29()
	{
		return (Bitmap)ResourceManager().GetObject($"STRING.{218836957}", resourceCulture);
	}

	internal static Bitmap Bitmap30()
	{
		return (Bitmap)ResourceManager().GetObject($"STRING.{218828837}", resourceCulture);
	}

	internal static Bitmap Bitmap31()
	{
		return (Bitmap)ResourceManager().GetObject($"STRING.{218828815}", resourceCulture);
	}

	internal static Bitmap Bitmap32()
	{
		return (Bitmap)ResourceManager().GetObject($"STRING.{218828821}", resourceCulture);
	}

	internal static Bitmap Bitmap33()
	{
		return (Bitmap)ResourceManager().GetObject($"STRING.{218828901}", resourceCulture);
	}

	internal static Bitmap Bitmap34()
	{
		return (Bitmap)ResourceManager().GetObject($"STRING.{218828873}", resourceCulture);
	}

	internal static Bitmap Bitmap35()
	{
		return (Bitmap)ResourceManager().GetObject($"STRING.{218828884}", resourceCulture);
	}

	internal static Bitmap Bitmap36()
	{
		return (Bitmap)ResourceManager().GetObject($"STRING.{218828983}", resourceCulture);
	}

	internal static Bitmap Bitmap37()
	{
		return (Bitmap)ResourceManager().GetObject($"STRING.{218828959}", resourceCulture);
	}

	internal static Bitmap Bitmap38()
	{
		return (Bitmap)ResourceManager().GetObject($"STRING.{218829051}", resourceCulture);
	}

	internal static Bitmap Bitmap39()
	{
		return (Bitmap)ResourceManager().GetObject($"STRING.{218828993}", resourceCulture);
	}

	internal static Bitmap Bitmap40()
	{
		return (Bitmap)ResourceManager().GetObject($"STRING.{218829103}", resourceCulture);
	}

	internal static Bitmap Bitmap41()
	{
		return (Bitmap)ResourceManager().GetObject($"STRING.{218829109}", resourceCulture);
	}

	internal static Bitmap Bitmap42()
	{
		return (Bitmap)ResourceManager().GetObject($"STRING.{218829079}", resourceCulture);
	}

	internal static Bitmap Bitmap43()
	{
		return (Bitmap)ResourceManager().GetObject($"STRING.{218829182}", resourceCulture);
	}

	internal static Bitmap Bitmap44()
	{
		return (Bitmap)ResourceManager().GetObject($"STRING.{218829135}", resourceCulture);
	}

	internal static Bitmap Bitmap45()
	{
		return (Bitmap)ResourceManager().GetObject($"STRING.{218829140}", resourceCulture);
	}
}
