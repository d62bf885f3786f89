/*
 * Holds one help-link constant string and an empty public constructor.
 */
namespace Agilent.TMFramework.Connectivity
{
	internal sealed class HelpConstants
	{
		public const string ExampleHelpLink = "#ExampleHelpLink";

		public HelpConstants()
		{
		}
	}
}
