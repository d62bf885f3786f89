// Stand-in for the I/O framework's IocUtility, which the host installs: the bookkeeping of the
// VISA and SICL interface names, LUs and board numbers in use, kept in IoRegistry so that it lasts
// between runs, and the validation of an interface section.
using System.Collections;
using System.Text.RegularExpressions;

namespace Agilent.TMFramework.Connectivity
{
	public static class IocUtility
	{
		const string s_visaNamesKey = "AssignedVisaInterfaceNames";
		const string s_siclNamesKey = "AssignedSiclInterfaceNames";
		const string s_lusKey = "AssignedLus";
		const string s_boardNumbersKey = "AssignedBoardNumbers";

		public static void AssignVisaInterfaceName(string name) { Assign(s_visaNamesKey, name); }
		public static void UnassignVisaInterfaceName(string name) { Unassign(s_visaNamesKey, name); }
		public static bool VisaInterfaceNameAvailable(string name) { return Available(s_visaNamesKey, name); }

		public static void AssignSiclInterfaceName(string name) { Assign(s_siclNamesKey, name); }
		public static void UnassignSiclInterfaceName(string name) { Unassign(s_siclNamesKey, name); }
		public static bool SiclInterfaceNameAvailable(string name) { return Available(s_siclNamesKey, name); }

		public static void AssignLu(int lu) { Assign(s_lusKey, lu.ToString()); }
		public static void UnassignLu(int lu) { Unassign(s_lusKey, lu.ToString()); }
		public static bool LuAvailable(int lu) { return Available(s_lusKey, lu.ToString()); }

		public static void UnassignBoardNumber(int boardNumber) { Unassign(s_boardNumbersKey, boardNumber.ToString()); }

		private static void Assign(string listKey, string name)
		{
			using (IoRegistry hardwareRegistry = new IoRegistry())
			using (IoRegistry list = hardwareRegistry.CreateSubKey(listKey))
			{
				list.SetValue(name, 1);
			}
		}

		private static void Unassign(string listKey, string name)
		{
			using (IoRegistry hardwareRegistry = new IoRegistry())
			using (IoRegistry list = hardwareRegistry.OpenSubkey(listKey))
			{
				if (list != null)
				{
					list.DeleteValue(name);
				}
			}
		}

		private static bool Available(string listKey, string name)
		{
			using (IoRegistry hardwareRegistry = new IoRegistry())
			using (IoRegistry list = hardwareRegistry.OpenSubkey(listKey))
			{
				return list == null || list.GetValue(name, null) == null;
			}
		}

		public static bool GetAvailableIntfSection(out string intfSectionName)
		{
			using (IoRegistry hardwareRegistry = new IoRegistry())
			{
				int n = 0;
				while (hardwareRegistry.SubKeyExists("INTF" + n))
				{
					n++;
				}
				intfSectionName = "INTF" + n;
			}
			return true;
		}

		public static void GenericDeleteInterfaceEntry(string intfSectionName)
		{
			using (IoRegistry hardwareRegistry = new IoRegistry())
			{
				hardwareRegistry.DeleteSubKeyTree(intfSectionName);
			}
		}

		public static void ValidateSiclInfo(IoRegistry intfSection, ArrayList msgsList)
		{
			string name = intfSection.GetValue("Name", string.Empty);
			if (!Regex.IsMatch(name, "^[A-Za-z][A-Za-z0-9]*$"))
			{
				msgsList.Add(string.Format("SICL name ({0}) needs to be valid.", name));
			}
		}

		public static void ValidateVisaInfo(IoRegistry intfSection, VisaInterfaceType type, bool required, ArrayList msgsList)
		{
			if (!required)
			{
				return;
			}
			string typeString = VisaInfo.GetVisaInterfaceTypeString(type);
			string name = intfSection.GetValue("VISAName", string.Empty);
			if (!Regex.IsMatch(name, "^" + Regex.Escape(typeString) + "[0-9]+$"))
			{
				msgsList.Add(string.Format("VISA name ({0}) needs to be valid.", name));
			}
			string intfType = intfSection.GetValue("VISAIntfType", string.Empty);
			if (VisaInfo.GetVisaInterfaceType(intfType) != type)
			{
				msgsList.Add(string.Format("VISA interface type ({0}) needs to be {1}.", intfType, typeString));
			}
		}

		public static void ValidateEnableExport(IoRegistry intfSection, bool enableExportDefault, ArrayList msgsList)
		{
			string enableExport = intfSection.GetValue("EnableExport", null);
			if (enableExport == null)
			{
				intfSection.SetValue("EnableExport", enableExportDefault ? 1 : 0);
			}
			else if (enableExport != "0" && enableExport != "1")
			{
				msgsList.Add(string.Format("EnableExport ({0}) needs to be 0 or 1.", enableExport));
			}
		}
	}
}
