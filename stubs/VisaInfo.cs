// Stand-in for the I/O framework's VISA interface types, which the host installs.
using System;

namespace Agilent.TMFramework.Connectivity
{
	public enum VisaInterfaceType
	{
		PXI,
		Unknown
	}

	public static class VisaInfo
	{
		public static string GetVisaInterfaceTypeString(VisaInterfaceType type)
		{
			return type.ToString();
		}

		public static VisaInterfaceType GetVisaInterfaceType(string text)
		{
			foreach (VisaInterfaceType type in Enum.GetValues(typeof(VisaInterfaceType)))
			{
				if (string.Equals(type.ToString(), text, StringComparison.OrdinalIgnoreCase))
				{
					return type;
				}
			}
			return VisaInterfaceType.Unknown;
		}
	}
}
