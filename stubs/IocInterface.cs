// Stand-in for the I/O framework's interface classes, which the host installs: the base class
// IocInterface, the GPIB board number's value name and the instance selection.
namespace Agilent.TMFramework.Connectivity
{
	public class IocInterface
	{
		public bool DebugElement { get; set; }
		public string SiclInterfaceId { get; set; }
		public string VisaInterfaceId { get; set; }
		public VisaInterfaceType VisaInterfaceType { get; set; }
		public string LogicalUnit { get; set; }
		public string DriverName { get; set; }
		public bool AgentFound { get; set; }
		public bool Valid { get; set; }
		public bool Exported { get; set; }

		// Saves what the agent's own section does not read back, under a key named after the VISA name.
		public void WriteValuesToRegistry()
		{
			if (string.IsNullOrEmpty(VisaInterfaceId))
			{
				return;
			}
			using (IoRegistry hardwareRegistry = new IoRegistry())
			using (IoRegistry values = hardwareRegistry.CreateSubKey(VisaInterfaceId))
			{
				values.SetValue("Exported", Exported ? 1 : 0);
			}
		}

		public void ReadValuesFromRegistry()
		{
			if (string.IsNullOrEmpty(VisaInterfaceId))
			{
				return;
			}
			using (IoRegistry hardwareRegistry = new IoRegistry())
			using (IoRegistry values = hardwareRegistry.OpenSubkey(VisaInterfaceId))
			{
				if (values != null)
				{
					Exported = values.GetValue("Exported", 0) == 1;
				}
			}
		}
	}

	public class IocInterfaceGpib
	{
		public const string Agilent488BoardNumber_RegName = "Agilent488BoardNumber";
	}

	public class IocInterfaceInstanceSelection
	{
		public int InterfaceIndex { get; set; }
		public string SelectionEntry { get; set; }
		public string DescriptionText { get; set; }
	}
}
