// Plays the I/O configuration host's part once: loads the PXI agent's calls in the host's order.
using System;
using System.Collections.Generic;

namespace Agilent.TMFramework.Connectivity
{
	class Program
	{
		/// <summary>
		/// Runs the agent's calls in the host's order. InitializeDll comes first, then the agent's
		/// texts and the validation of the PXI sections already present. After that come the
		/// unconfigured interfaces, AutoConfig and a read-back of each PXI section, with
		/// UninitializeDll last.
		/// </summary>
		static void Main()
		{
			IocAgentPxi.InitializeDll();
			Console.WriteLine("Driver: {0}, VISA type: {1}, version: {2}, auto-config priority: {3}",
				IocAgentPxi.GetDriverName(), IocAgentPxi.VisaIntfTypeString, IocAgentPxi.GetVersion(), IocAgentPxi.GetAutoConfigPriority());
			Console.WriteLine("Selection entry: {0}", IocAgentPxi.GetSelectionEntry());
			Console.WriteLine("Description: {0}", IocAgentPxi.GetDescriptionText());
			// The tests expect the null argument to give "agpxi".
			Console.WriteLine("Default friendly name: {0}", IocAgentPxi.GetFriendlyNameDefault(null));

			foreach (string section in PxiSections())
			{
				string[] messages;
				bool valid = IocAgentPxi.ValidateIntfSection(section, out messages);
				Console.WriteLine("Configured {0}: {1}", section, valid ? "valid" : "not valid");
				foreach (string message in messages)
				{
					Console.WriteLine("  {0}", message);
				}
			}

			// Only indexes 0 to count - 1 are asked for; the tests expect the index equal to the
			// count to give a null selection.
			int count = IocAgentPxi.GetUnconfiguredInterfaceCount();
			Console.WriteLine("Unconfigured interfaces: {0}", count);
			for (int i = 0; i < count; i++)
			{
				IocInterfaceInstanceSelection selection = IocAgentPxi.GetIocInterfaceInstanceSelection(i);
				Console.WriteLine("  {0}: {1} - {2}", i, selection.SelectionEntry, selection.DescriptionText);
			}

			IocAgentPxi.AutoConfig();
			// The PXI sections are listed again after AutoConfig, so a section it has just added
			// is also read back.
			foreach (string section in PxiSections())
			{
				IocInterface info;
				IocAgentPxi.ReadInterfaceEntry(section, out info);
				Console.WriteLine("Section {0}: {1}, SICL {2}, VISA {3}, LU {4}, exported {5}",
					section, info.Valid ? "valid" : "not valid", info.SiclInterfaceId, info.VisaInterfaceId, info.LogicalUnit, info.Exported);
			}

			IocAgentPxi.UninitializeDll();
		}

		// The registry sections whose Interface value is the agent's alias.
		static List<string> PxiSections()
		{
			// Every subkey of the registry root is checked, including keys such as Aliases or
			// PARAMS. Those have no Interface value, so they get the empty default and fail the
			// test; only sections whose Interface text is exactly "pxi" are kept.
			List<string> sections = new List<string>();
			using (IoRegistry hardwareRegistry = new IoRegistry())
			{
				foreach (string name in hardwareRegistry.GetSubKeyNames())
				{
					using (IoRegistry section = hardwareRegistry.OpenSubkey(name))
					{
						if (section.GetValue("Interface", string.Empty) == "pxi")
						{
							sections.Add(name);
						}
					}
				}
			}
			return sections;
		}
	}
}
