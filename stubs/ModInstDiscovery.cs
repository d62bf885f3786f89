// Stand-in for the PXI module discovery driver (a device, not rebuilt here): the modules present
// are named, separated by ';', in the environment variable MODINST_DEVICES; unset or empty: none.
using System;

namespace Agilent.TMFramework.Connectivity
{
	public class ModInstDiscovery
	{
		public string[] DeviceArray
		{
			get
			{
				string devices = Environment.GetEnvironmentVariable("MODINST_DEVICES") ?? string.Empty;
				return devices.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
			}
		}
	}
}
