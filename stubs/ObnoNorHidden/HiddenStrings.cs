/*
 * Stand-in for the obfuscator's pieces of the ObnoNor build, compiled into ObnoNor.exe: the
 * string table that hides the program's own texts (the real one decodes them from the build's
 * encrypted resources, which are not here) and the two start-up hooks it put into its runtime
 * classes. It decodes nothing: every hidden text is empty, and the hooks do nothing.
 */
namespace vJiGl01UUJfXfNWas3
{
	internal static class DyyVDbaRvM1YfIq9il
	{
		internal static string KX0HrYNeb(int id)
		{
			return string.Empty;
		}
	}
}

namespace RuntimeSupport
{
	internal partial class RuntimeInitializer
	{
		private static void IoGq6KtAo2gTSwUGqLH(object instance)
		{
		}
	}
}

namespace MetadataSupport
{
	internal partial class MetadataTokenResolver
	{
		private static void xSJUCZtUe1XioLfB7LI(object instance)
		{
		}
	}
}
