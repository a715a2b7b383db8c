/*
 * Declares a static initialized flag beside an empty Initialize method and empty constructors,
 * each marked so the JIT never inlines them.
 */
using System.Runtime.CompilerServices;
using System.Security.Permissions;

namespace RuntimeSupport
{
	internal class RuntimeHelper
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void Initialize()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public RuntimeHelper()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static RuntimeHelper()
		{
		}

		private static bool initialized;
	}
}
