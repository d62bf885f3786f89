/*
 * Loads localized strings and objects from an embedded resource set through one shared instance
 * that is created on first use. Every lookup goes through GetLoader. The overloads without a
 * culture pass null, so ResourceManager uses the current UI culture. The string constants are the
 * resource keys callers pass in.
 */
using System;
using System.Reflection;
using System.Resources;
using System.Globalization;

namespace Agilent.TMFramework.Connectivity
{
	internal sealed class ResMgr
	{
		internal const string InterfaceSelectionEntry = "InterfaceSelectionEntry";
		internal const string InterfaceDescriptionText = "InterfaceDescriptionText";
		internal const string InstanceSelectionEntry = "InstanceSelectionEntry";
		internal const string InstanceDescriptionText = "InstanceDescriptionText";
		internal const string IntfSectionOpenFailed = "IntfSectionOpenFailed";
		internal const string FriendlyNameDefault = "FriendlyNameDefault";

        internal const string ViewTitle = "ViewTitle";

		internal const string InterfacePxi_AutoDiscoverTooltip = "InterfacePxi_AutoDiscoverTooltip";
		internal const string InterfacePxi_DialogSynopsis = "InterfacePxi_DialogSynopsis";
		internal const string InterfacePxi_ViewDescription = "InterfacePxi_ViewDescription";
		internal const string InterfacePxi_ViewDescriptionDefault = "InterfacePxi_ViewDescriptionDefault";
		internal const string InterfacePxi_ViewTitle = "InterfacePxi_ViewTitle";

		internal const string InterfacePxi_SiclInterfaceNameTooltip = "InterfacePxi_SiclInterfaceNameTooltip";
		internal const string InterfacePxi_ProtocolAuto = "InterfacePxi_ProtocolAuto";
		internal const string InterfacePxi_ProtocolVxi11 = "InterfacePxi_ProtocolVxi11";
		internal const string InterfacePxi_ProtocolSiclLan = "InterfacePxi_ProtocolSiclLan";
		internal const string InterfacePxi_ProtocolAutoTip = "InterfacePxi_ProtocolAutoTip";
		internal const string InterfacePxi_ProtocolVxi11Tip = "InterfacePxi_ProtocolVxi11Tip";
		internal const string InterfacePxi_ProtocolSiclLanTip = "InterfacePxi_ProtocolSiclLanTip";
		internal const string InterfacePxi_SiclInterfaceIdLabel = "InterfacePxi_SiclInterfaceIdLabel";

        private ResourceManager m_rm;
		private static ResMgr s_loader;
		
		/// <summary>
		/// The resource base name is the class's namespace plus ".Res", looked up in the assembly
		/// that contains this class's module.
		/// </summary>
		private ResMgr()
		{
			Type t = this.GetType();
			// assume the string resource file name is the same as the class name.
			string resourceName = t.Namespace + ".Res";

			m_rm = new ResourceManager(resourceName, t.Module.Assembly);
		}

		/// <summary>
		/// The second null test inside the lock stops two threads that both saw null from creating
		/// two instances; once the instance exists, callers skip the lock.
		/// </summary>
		private static ResMgr GetLoader()
		{
			// get the loader using the pattern "Check, lock, check" because
			// the lock is expensive and the loader won't normally be null.
			if (s_loader == null)
			{
				lock (typeof(ResMgr))
				{
					if (s_loader == null)
					{
						s_loader = new ResMgr();
					}
				}
			}
			return s_loader;
		}

		public static string GetString(string name)
		{
			return ResMgr.GetString(null,name);
		}

		/// <summary>
		/// Passes a null culture to the culture-aware overload that takes arguments.
		/// </summary>
		public static string GetString(string name, params object[] args)
		{
			return ResMgr.GetString(null,name,args); 
		}

		public static string GetString(CultureInfo culture, string name)
		{
			ResMgr loader = GetLoader();
			if (loader == null)
			{
				return null;
			}

			return loader.m_rm.GetString(name, culture);
		}

		/// <summary>
		/// Returns null when the key has no resource. It formats only when arguments are given, so
		/// a call without arguments returns a resource containing braces unchanged. Example: "Open
		/// {0} failed" with args ["X"] becomes "Open X failed".
		/// </summary>
		public static string GetString(CultureInfo culture, string name, params object[] args)
		{
			string res = ResMgr.GetString(culture,name);
			if (res == null)
				return null;

			if (args != null && (args.Length > 0))
				res = string.Format(culture,res,args);

			return res;
		}

		public static object GetObject(string name)
		{
			return ResMgr.GetObject(null,name);
		}

		/// <summary>
		/// Uses the same shared loader as GetString and returns the object ResourceManager holds
		/// for the key, or null when there is none.
		/// </summary>
		public static object GetObject(CultureInfo culture, string name)
		{
			ResMgr loader = GetLoader();
			if (loader == null)
			{
				return null;
			}

			return loader.m_rm.GetObject(name, culture);
		}

	} // end of class ResMgr
} // end of namespace
