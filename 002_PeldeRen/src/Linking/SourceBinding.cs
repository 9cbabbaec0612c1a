/*
 * Pairs a ProcessOptions instance with a text label through plain get/set properties that do no
 * checks, so either may stay null and callers may set them in any order.
 */
namespace Linking
{
	internal class SourceBinding
	{
		private ProcessingOptions.ProcessOptions source;

		private string label;

		public ProcessingOptions.ProcessOptions Source
		{
			// NoInlining stops the JIT from inlining these accessors, so each access remains a
			// real method call.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return source;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				source = value;
			}
		}

		public string Label
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return label;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				label = value;
			}
		}
	}
}
