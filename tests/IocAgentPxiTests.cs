/*
 * Drives the PXI agent against a registry held in a temporary folder and a module list given in an
 * environment variable, both of which the stubs read again on each use. Each test first calls
 * StartHost, which points IOREGISTRY_ROOT at the test's own empty folder, sets MODINST_DEVICES and
 * runs InitializeDll. WriteSection builds hand-made sections for the read and validation cases.
 * The cases cover the agent's texts, the naming of the unconfigured interface, adding, reading,
 * updating and deleting sections, and validation messages.
 */
using System;
using System.IO;
using Xunit;

// The agent's state is static: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Agilent.TMFramework.Connectivity.Tests
{
	public class IocAgentPxiTests
	{
		/// <summary>
		/// xUnit creates a new instance for each test, so each test gets a fresh, empty registry
		/// folder.
		/// </summary>
		readonly string m_root = Directory.CreateTempSubdirectory("ioregistry").FullName;

		// A fresh registry, the named PXI modules present, and the agent initialized as the host does.
		void StartHost(string devices = "PXI0::1-0.0::INSTR;PXI0::2-0.0::INSTR")
		{
			// Both variables must be set before InitializeDll, which writes to the registry. They
			// are process-wide, so this also depends on the tests running one at a time.
			Environment.SetEnvironmentVariable("IOREGISTRY_ROOT", m_root);
			Environment.SetEnvironmentVariable("MODINST_DEVICES", devices);
			IocAgentPxi.InitializeDll();
		}

		/// <summary>
		/// Writes a complete PXI section (SICL pxi5, VISA PXI5, LU 75) minus the value named by
		/// skippedValue. A null skippedValue matches no name, so nothing is skipped.
		/// </summary>
		static void WriteSection(string section, string skippedValue)
		{
			using (IoRegistry hardwareRegistry = new IoRegistry())
			using (IoRegistry intf = hardwareRegistry.CreateSubKey(section))
			{
				foreach (var (name, value) in new[] { ("Name", "pxi5"), ("VISAName", "PXI5"), ("VISAIntfType", "PXI"), ("LU", "75"), ("Interface", "pxi") })
				{
					if (name != skippedValue)
					{
						intf.SetValue(name, value);
					}
				}
			}
		}

		[Fact]
		public void TextsComeFromTheResources()
		{
			StartHost();
			Assert.Equal("Agilent PXI", IocAgentPxi.GetSelectionEntry());
			Assert.Equal("Instrument contained in PC system chassis.", IocAgentPxi.GetDescriptionText());
			Assert.Equal("Agilent PXI", IocAgentPxi.GetInterfaceDescription());
			Assert.Equal("agpxi", IocAgentPxi.GetFriendlyNameDefault(null));
		}

		[Fact]
		public void InitializeDllWritesAliasesAndParams()
		{
			StartHost();
			using (IoRegistry hardwareRegistry = new IoRegistry())
			{
				Assert.Equal("agpxi", hardwareRegistry.OpenSubkey("Aliases").GetValue("pxi", string.Empty));
				Assert.Equal("LU,Name,Interface,NotUsed,NotUsed,PxiInterfaceNumber", hardwareRegistry.OpenSubkey("PARAMS").GetValue("agpxi", string.Empty));
			}
		}

		[Fact]
		public void ModulesPresentGiveOneUnconfiguredInterface()
		{
			StartHost();
			// Two modules present still give just one unconfigured interface.
			Assert.Equal(1, IocAgentPxi.GetUnconfiguredInterfaceCount());

			IocInterfacePxi info = IocAgentPxi.GetUnconfiguredInterface(0);
			// On an empty registry the interface takes the first names and LU: pxi0, PXI0, LU 70
			// and PXI number 0.
			Assert.Equal(("pxi0", "PXI0", "70", 0, false), (info.SiclInterfaceId, info.VisaInterfaceId, info.LogicalUnit, info.PxiInterfaceNumber, info.Exported));
			Assert.Equal(VisaInterfaceType.PXI, info.VisaInterfaceType);

			IocInterface[] infos;
			IocAgentPxi.GetUnconfiguredInterfaces(out infos);
			Assert.Equal("pxi0", Assert.Single(infos).SiclInterfaceId);

			IocInterfaceInstanceSelection selection = IocAgentPxi.GetIocInterfaceInstanceSelection(0);
			// The expected description text ends with a space.
			Assert.Equal((0, "PXI", "Agilent PXI interface "), (selection.InterfaceIndex, selection.SelectionEntry, selection.DescriptionText));

			// Out-of-range indexes, both 1 and -1, give null rather than throwing.
			Assert.Null(IocAgentPxi.GetUnconfiguredInterface(1));
			Assert.Null(IocAgentPxi.GetUnconfiguredInterface(-1));
			Assert.Null(IocAgentPxi.GetIocInterfaceInstanceSelection(1));
		}

		[Fact]
		public void NoModulesGiveNoUnconfiguredInterface()
		{
			// An empty module list splits into no devices, so nothing is offered and the array
			// comes back empty, not null.
			StartHost("");
			Assert.Equal(0, IocAgentPxi.GetUnconfiguredInterfaceCount());
			Assert.Null(IocAgentPxi.GetIocInterfaceInstanceSelection(0));
			IocInterface[] infos;
			IocAgentPxi.GetUnconfiguredInterfaces(out infos);
			Assert.Empty(infos);
		}

		[Fact]
		public void AutoConfigAddsOneSectionThenNoMore()
		{
			StartHost();
			IocAgentPxi.AutoConfig();
			// A second AutoConfig in the same session adds no further section, as the INTF1 check
			// shows.
			IocAgentPxi.AutoConfig();
			Assert.True(Directory.Exists(Path.Combine(m_root, "INTF0")));
			Assert.False(Directory.Exists(Path.Combine(m_root, "INTF1")));

			// The host's next session counts the section by validating it.
			IocAgentPxi.InitializeDll();
			string[] messages;
			Assert.True(IocAgentPxi.ValidateIntfSection("INTF0", out messages));
			// Once the host has validated INTF0, no unconfigured interface remains, so the next
			// AutoConfig adds nothing.
			Assert.Equal(0, IocAgentPxi.GetUnconfiguredInterfaceCount());
			IocAgentPxi.AutoConfig();
			Assert.False(Directory.Exists(Path.Combine(m_root, "INTF1")));
		}

		[Fact]
		public void AddedAndUpdatedEntriesReadBack()
		{
			StartHost();
			// The add returns 1 and writes INTF0, the first free section name in an empty
			// registry.
			Assert.Equal(1, IocAgentPxi.AddInterfaceEntry(IocAgentPxi.GetUnconfiguredInterface(0)));
			Assert.True(File.Exists(Path.Combine(m_root, "INTF0", "VISAName")));

			IocInterface info;
			Assert.Equal(1, IocAgentPxi.ReadInterfaceEntry("INTF0", out info));
			IocInterfacePxi pxiInfo = Assert.IsType<IocInterfacePxi>(info);
			Assert.Equal(("pxi0", "PXI0", "70", 0, false, true, "agpxi"),
				(pxiInfo.SiclInterfaceId, pxiInfo.VisaInterfaceId, pxiInfo.LogicalUnit, pxiInfo.PxiInterfaceNumber, pxiInfo.Exported, pxiInfo.Valid, pxiInfo.DriverName));

			pxiInfo.SiclInterfaceId = "pxi3";
			pxiInfo.VisaInterfaceId = "PXI3";
			pxiInfo.LogicalUnit = "73";
			pxiInfo.PxiInterfaceNumber = 3;
			pxiInfo.Exported = true;
			// Every changed field is expected back after the update, Exported included, even
			// though the IocInterface stub stores that value under a key named after the VISA name
			// rather than in INTF0.
			Assert.Equal(1, IocAgentPxi.UpdateInterfaceEntry("INTF0", ref info));
			IocInterface readBack;
			Assert.Equal(1, IocAgentPxi.ReadInterfaceEntry("INTF0", out readBack));
			IocInterfacePxi pxiReadBack = (IocInterfacePxi)readBack;
			Assert.Equal(("pxi3", "PXI3", "73", 3, true), (pxiReadBack.SiclInterfaceId, pxiReadBack.VisaInterfaceId, pxiReadBack.LogicalUnit, pxiReadBack.PxiInterfaceNumber, pxiReadBack.Exported));
		}

		[Fact]
		public void NonPxiInterfaceIsNotWritten()
		{
			StartHost();
			IocInterface info = new IocInterface();
			// A plain IocInterface, not an IocInterfacePxi, is refused with 0 by both calls, and
			// no section is written.
			Assert.Equal(0, IocAgentPxi.AddInterfaceEntry(info));
			Assert.Equal(0, IocAgentPxi.UpdateInterfaceEntry("INTF0", ref info));
			Assert.False(Directory.Exists(Path.Combine(m_root, "INTF0")));
		}

		[Fact]
		public void TakenNamesAndLuAreSkipped()
		{
			StartHost();
			IocAgentPxi.AddInterfaceEntry(IocAgentPxi.GetUnconfiguredInterface(0));
			// The re-initialized agent skips the names and LU that are now taken, moving from
			// pxi0, PXI0, 70 to pxi1, PXI1, 71; the new interface is expected to have Exported
			// set.
			IocAgentPxi.InitializeDll();

			IocInterfacePxi info = IocAgentPxi.GetUnconfiguredInterface(0);
			Assert.Equal(("pxi1", "PXI1", "71", true), (info.SiclInterfaceId, info.VisaInterfaceId, info.LogicalUnit, info.Exported));
		}

		[Fact]
		public void ValidateIntfSectionReportsItsMessages()
		{
			StartHost();
			WriteSection("INTF0", null);
			string[] messages;
			Assert.True(IocAgentPxi.ValidateIntfSection("INTF0", out messages));
			Assert.Empty(messages);
			using (IoRegistry hardwareRegistry = new IoRegistry())
			{
				// EnableExport was absent, so validation writes it as "0".
				Assert.Equal("0", hardwareRegistry.OpenSubkey("INTF0").GetValue("EnableExport", string.Empty));
			}

			WriteSection("INTF1", "Name");
			Assert.False(IocAgentPxi.ValidateIntfSection("INTF1", out messages));
			// Without Name, the single message carries the empty default in its parentheses.
			Assert.Equal("SICL name () needs to be valid.", Assert.Single(messages));
		}

		[Fact]
		public void MissingSectionIsNotReadNorValid()
		{
			StartHost();
			IocInterface info;
			// A missing section returns 0 but still gives a non-null info whose Valid is false.
			Assert.Equal(0, IocAgentPxi.ReadInterfaceEntry("INTF9", out info));
			Assert.False(info.Valid);

			string[] messages;
			Assert.False(IocAgentPxi.ValidateIntfSection("INTF9", out messages));
			Assert.Equal("Failed to open interface section: INTF9", Assert.Single(messages));
		}

		[Theory]
		[InlineData("Name")]
		[InlineData("LU")]
		public void SectionLackingARequiredValueIsNotValid(string skippedValue)
		{
			StartHost();
			WriteSection("INTF0", skippedValue);
			IocInterface info;
			// Missing either Name or LU makes the read return 0 and leaves Valid false.
			Assert.Equal(0, IocAgentPxi.ReadInterfaceEntry("INTF0", out info));
			Assert.False(info.Valid);
		}

		[Fact]
		public void DeleteInterfaceEntryFreesNamesAndLu()
		{
			StartHost();
			IocAgentPxi.AddInterfaceEntry(IocAgentPxi.GetUnconfiguredInterface(0));
			Assert.Equal(1, IocAgentPxi.DeleteInterfaceEntry("INTF0"));

			Assert.False(Directory.Exists(Path.Combine(m_root, "INTF0")));
			IocInterfacePxi info = IocAgentPxi.GetUnconfiguredInterface(0);
			// Deleting the entry frees its names and LU, so the next unconfigured interface gets
			// pxi0, PXI0 and 70 again.
			Assert.Equal(("pxi0", "PXI0", "70"), (info.SiclInterfaceId, info.VisaInterfaceId, info.LogicalUnit));
		}

		[Fact]
		public void NewInterfaceForDebugIsAPxiDebugElement()
		{
			StartHost();
			// The debug interface is a PXI one flagged as a debug element, with PXI number 0.
			IocInterfacePxi info = Assert.IsType<IocInterfacePxi>(IocAgentPxi.GetNewInterfaceForDebug());
			Assert.True(info.DebugElement);
			Assert.Equal(0, info.PxiInterfaceNumber);
		}
	}
}
