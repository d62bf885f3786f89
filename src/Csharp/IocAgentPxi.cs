/*
 * Sets up a PXI interface for the I/O configuration framework through static entry points that
 * work on the registry. AutoConfig and the unconfigured-interface queries build a candidate by
 * searching for free SICL and VISA names and a free logical unit. Add and Update then write the
 * candidate's values to an interface section and claim those names through IocUtility. Read,
 * Validate and Delete load, check or release an existing section. All of these share a static
 * count of configured PXI interfaces, and InitializeDll resets that count after writing the alias
 * and parameter entries.
 */
using System;
using System.Collections;

namespace Agilent.TMFramework.Connectivity
{
	public class IocAgentPxi
	{
		/// <summary>
		/// Starts as true, so AutoConfig proceeds even when discovery reports no devices.
		/// </summary>
		static bool s_configurePxiIfNoDevices = true;
        /// <summary>
        /// Created once when the type initializes; the length of its DeviceArray decides whether an
        /// unconfigured interface is offered.
        /// </summary>
        static ModInstDiscovery s_modInstDiscovery = new ModInstDiscovery();
        /// <summary>
        /// Count of sections treated as configured. InitializeDll resets it, ValidateIntfSection
        /// and UpdateInterfaceEntry (new sections only) raise it, and DeleteInterfaceEntry lowers
        /// it.
        /// </summary>
        static int s_nbrPxiInterfaces = 0;
		const string s_driverName = "agpxi";
		const VisaInterfaceType s_visaIntfType = VisaInterfaceType.PXI;
		const bool s_enableExportDefault = false;
		const int s_defaultInterfaceNumber = 0; 
		const int s_autoConfigPriority = 1800;
		/// <summary>
		/// Written as each section's Interface value and as the alias key for s_driverName; it is
		/// also the prefix of generated SICL names.
		/// </summary>
		const string s_aliasDriverName = "pxi";
		const int s_agentVersion = 9;

		public IocAgentPxi()
		{
		}

		public static string DriverName
		{
			get{return s_driverName;}
		}
		public static VisaInterfaceType VisaIntfType 
		{
			get{return s_visaIntfType;}
		}
        public static string VisaIntfTypeString 
        {
            get{return VisaInfo.GetVisaInterfaceTypeString(s_visaIntfType);}
        }
		public static bool EnableExportDefault 
		{
			get{return s_enableExportDefault;}
		}

       public static string GetSelectionEntry()
        {
            return ResMgr.GetString(ResMgr.InterfaceSelectionEntry);
        }
        public static string GetDescriptionText()
        {
            return ResMgr.GetString(ResMgr.InterfaceDescriptionText);
        }


		/// <summary>
		/// Returns null unless intfIndex lies in [0, GetUnconfiguredInterfaceCount()). Inside that
		/// range the index does not choose among candidates; each valid index gets a freshly
		/// computed one. Example: with devices found and nothing configured the count is 1, so only
		/// index 0 returns an object.
		/// </summary>
		public static IocInterfacePxi GetUnconfiguredInterface(int intfIndex)
		{
			// return null when interface not present 
			IocInterfacePxi info = null;

			int numIntfs = GetUnconfiguredInterfaceCount ();
			if(intfIndex>=0 && intfIndex<numIntfs)
			{
				GetUnconfiguredInterface(out info);
			}
			return info;
		}
		/// <summary>
		/// Gets a new Interface whose properties are set to defaults
		/// </summary>
		/// <returns>IocInterface object</returns>
		public static IocInterface GetNewInterfaceForDebug()
		{
			IocInterface info = new IocInterfacePxi(s_defaultInterfaceNumber);
			info.DebugElement = true;
			return info;
		}

        public static IocInterfaceInstanceSelection GetIocInterfaceInstanceSelection(int intfIndex)
        {
            // return null when interface not present 
            IocInterfaceInstanceSelection iocInstanceSelection = null;

            IocInterfacePxi info = GetUnconfiguredInterface(intfIndex);
            if(info!=null)
            {
                iocInstanceSelection = new IocInterfaceInstanceSelection();
                iocInstanceSelection.InterfaceIndex = intfIndex;
				// The unique id is empty, so any {0} placeholder in the two resource templates is
				// formatted as an empty string.
				string strUniqueId = string.Empty;
            	iocInstanceSelection.SelectionEntry = GetInstanceSelectionEntry(strUniqueId);
                iocInstanceSelection.DescriptionText = GetInstanceDescriptionText(strUniqueId);
           }
           return iocInstanceSelection;
        }

        /// <summary>
        /// Returns the default friendly name from the resources.
        /// It will be assigned to the default name in the registry.
        /// </summary>
        /// <param name="ioci">Interface object</param>
        /// <returns>Friendly name</returns>
        public static string GetFriendlyNameDefault(IocInterface ioci)
        {
            return ResMgr.GetString(ResMgr.FriendlyNameDefault);
        }

        private static string GetInstanceSelectionEntry(string uniqueId)
        {
            string text = ResMgr.GetString(ResMgr.InstanceSelectionEntry);
            return string.Format(text, uniqueId);
        }

        private static string GetInstanceDescriptionText(string uniqueId)
        {
            string text = ResMgr.GetString(ResMgr.InstanceDescriptionText);
            return string.Format(text,uniqueId);
        }

		public static int GetAutoConfigPriority()
		{
            return s_autoConfigPriority;
		}

		// Description optionally appears in the I/O Config tool to provide more information.
        public static string GetInterfaceDescription()
        {
            return ResMgr.GetString(ResMgr.InterfaceSelectionEntry);
		}
		public static string GetDriverName()
		{
			return s_driverName;
		}
		public static int DeleteInterfaceEntry(string intfSectionName)
		{
			#region NOTES on delete
			//			The DeleteInterfaceEntry method deletes a configured interface in the system registry.
			//			This includes releasing the names and numbers the interface had assigned and
			//			deleting all sections beginning with the interface section name, using the
			//			GenericDeleteInterfaceEntry method. This method always returns a success value of 1.
			#endregion
			using(IoRegistry hardwareRegistry = new IoRegistry())
			{
				// If the section is missing, the release steps below are skipped, but the generic
				// delete, the decrement and the return of 1 still happen.
				using (IoRegistry InterfaceSectionRegistry = hardwareRegistry.OpenSubkey(intfSectionName))
				{
					if(InterfaceSectionRegistry!=null)
					{
						string strVisaName = InterfaceSectionRegistry.GetValue("VISAName",string.Empty);
						if(!string.IsNullOrEmpty(strVisaName))
						{
							IocUtility.UnassignVisaInterfaceName(strVisaName);
						}
						string strSiclName = InterfaceSectionRegistry.GetValue("Name",string.Empty);
						if(!string.IsNullOrEmpty(strSiclName))
						{
							IocUtility.UnassignSiclInterfaceName(strSiclName);
						}
						// The GPIB board-number value name is read here as well; -1, the default
						// when the value is absent, means there is nothing to release.
						int nGpibNumber = InterfaceSectionRegistry.GetValue(IocInterfaceGpib.Agilent488BoardNumber_RegName,-1);
						if(nGpibNumber!=-1)
						{
							IocUtility.UnassignBoardNumber(nGpibNumber);
						}
						int nLu = InterfaceSectionRegistry.GetValue("LU",-1);
						if(nLu!=-1)
						{
							IocUtility.UnassignLu(nLu);
						}
					}
				} //using (IoRegistry InterfaceSectionRegistry...)
			} //using(IoRegistry hardwareRegistry...)
			IocUtility.GenericDeleteInterfaceEntry(intfSectionName);
			s_nbrPxiInterfaces--;
			return  1;  // success;
		}

		/// <summary>
		/// If the section cannot be opened, this returns false with one message and leaves the
		/// count unchanged. Otherwise it runs the SICL, VISA and export checks, each of which
		/// appends to msgsList, and returns true only when no messages were added.
		/// </summary>
		public static bool ValidateIntfSection(string intfSectionName, out string[] errorMessageArray )
		{
            ArrayList msgsList = new ArrayList();
            errorMessageArray = new string[0];

			using(IoRegistry hardwareRegistry = new IoRegistry())
			{
				using (IoRegistry InterfaceSectionRegistry = hardwareRegistry.OpenSubkey(intfSectionName))
				{
                    if(InterfaceSectionRegistry == null)
                    {
                        msgsList.Add(string.Format(ResMgr.GetString(ResMgr.IntfSectionOpenFailed), intfSectionName));
                        errorMessageArray  = (string[])msgsList.ToArray(typeof(string));
                        return false;
                    }
                    IocUtility.ValidateSiclInfo(InterfaceSectionRegistry, msgsList);
					IocUtility.ValidateVisaInfo(InterfaceSectionRegistry, s_visaIntfType, true, msgsList);
					IocUtility.ValidateEnableExport(InterfaceSectionRegistry, s_enableExportDefault, msgsList);
				} //using (IoRegistry InterfaceSectionRegistry...

			} //using(IoRegistry hardwareRegistry...)
			// Reached for every section that opens, so a section that produced validation messages
			// is still counted.
			s_nbrPxiInterfaces++;
			errorMessageArray  = (string[])msgsList.ToArray(typeof(string));
			return errorMessageArray.Length == 0;
		}

		/// <summary>
		/// While s_configurePxiIfNoDevices is true, the device check is skipped by short-circuit
		/// evaluation. A candidate is added only while the count is 0, so repeated calls add at
		/// most one. Returns 0 in every case.
		/// </summary>
		public static int AutoConfig()
		{
			if (s_configurePxiIfNoDevices || (s_modInstDiscovery.DeviceArray.Length > 0))
			{
                if (s_nbrPxiInterfaces == 0)
                {
                    IocInterfacePxi info;
                    GetUnconfiguredInterface( out info);
                    AddInterfaceEntry(info);
                }
			}
	
			return  0;
		}

		public static int GetVersion()
		{
			return s_agentVersion;
		}
		/// <summary>
		/// Starts from a default object. The result is valid (1) only if the section exists and has
		/// a non-empty Name and VISAName, a VISAIntfType of PXI (the default when absent) and an LU
		/// other than "0"; otherwise it is 0. The object is completed and returned through info
		/// even when it is invalid or the section is missing.
		/// </summary>
		public static int ReadInterfaceEntry (string intfSectionName, out IocInterface info)
		{
			int	valid=0;    /* failure value */
			IocInterfacePxi tempInfo = new IocInterfacePxi(s_defaultInterfaceNumber);
			using(IoRegistry hardwareRegistry = new IoRegistry())
			{
				using (IoRegistry InterfaceSectionRegistry = hardwareRegistry.OpenSubkey(intfSectionName))
				{
					if(InterfaceSectionRegistry != null)
					{
						valid = 1;
						//REQUIRED SICL
						tempInfo.SiclInterfaceId = InterfaceSectionRegistry.GetValue("Name",string.Empty);
						if (tempInfo.SiclInterfaceId == string.Empty )
						{
							valid = 0;
						}

						//REQUIRED VISA
						tempInfo.VisaInterfaceId = InterfaceSectionRegistry.GetValue("VISAName",string.Empty);
						if (tempInfo.VisaInterfaceId == string.Empty )
						{
							valid = 0;
						}
						tempInfo.VisaInterfaceType =VisaInfo.GetVisaInterfaceType(InterfaceSectionRegistry.GetValue("VISAIntfType","PXI"));
						if (tempInfo.VisaInterfaceType != VisaInterfaceType.PXI)
						{
							valid = 0;
						}
				
						//REQUIRED LU
						tempInfo.LogicalUnit = InterfaceSectionRegistry.GetValue("LU","0");
						if (tempInfo.LogicalUnit == "0" )
						{
							valid = 0;
						}
				
						//REQUIRED OTHER
						tempInfo.PxiInterfaceNumber = InterfaceSectionRegistry.GetValue("PxiInterfaceNumber",s_defaultInterfaceNumber);

					}  //if(InterfaceSectionRegistry != null)
				} //using (IoRegistry InterfaceSectionRegistry...
			} // using(IoRegistry hardwareRegistry...)
			tempInfo.DriverName				= GetDriverName();
			tempInfo.AgentFound				= true;
			tempInfo.ReadValuesFromRegistry();
			tempInfo.Valid  = valid>0;
			info = tempInfo;
			return valid;
		}
		/// <summary>
		/// Accepts only an object whose runtime type is exactly IocInterfacePxi; any other type
		/// returns 0. It writes the section values, claims the VISA and SICL names and the LU, and
		/// returns 1 even if CreateSubKey gives null.
		/// </summary>
		public static int UpdateInterfaceEntry(string intfSectionName, ref IocInterface info)
		{
			int result = 0;
			if (info.GetType() == typeof(IocInterfacePxi))
			{	
				result = 1;
				using(IoRegistry hardwareRegistry = new IoRegistry())
				{
                    // Checked before CreateSubKey creates the section, so rewriting an existing
                    // section does not raise the count.
                    bool newInstrument = !hardwareRegistry.SubKeyExists(intfSectionName);
                    using (IoRegistry InterfaceSectionRegistry = hardwareRegistry.CreateSubKey(intfSectionName))
					{
						if (InterfaceSectionRegistry != null)
						{
							IocInterfacePxi pxiInfo = (IocInterfacePxi) info;
							InterfaceSectionRegistry.SetValue("Name",pxiInfo.SiclInterfaceId);
							InterfaceSectionRegistry.SetValue("LU",pxiInfo.LogicalUnit);
							InterfaceSectionRegistry.SetValue("Interface",s_aliasDriverName);
							InterfaceSectionRegistry.SetValue("VISAName",pxiInfo.VisaInterfaceId);
							InterfaceSectionRegistry.SetValue("VISAIntfType",pxiInfo.VisaInterfaceType.ToString());
							InterfaceSectionRegistry.SetValue("PxiInterfaceNumber",pxiInfo.PxiInterfaceNumber.ToString());
							byte enableExport = pxiInfo.Exported?(byte)1:(byte)0;   // Best examples still use byte for boolean smaller data type in c#
							InterfaceSectionRegistry.SetValue("EnableExport",enableExport);
							if(!string.IsNullOrEmpty(pxiInfo.VisaInterfaceId)) 
							{
								IocUtility.AssignVisaInterfaceName(pxiInfo.VisaInterfaceId);
							}
							if(!string.IsNullOrEmpty(pxiInfo.SiclInterfaceId))
							{
								IocUtility.AssignSiclInterfaceName(pxiInfo.SiclInterfaceId);
							}
							if(!string.IsNullOrEmpty(pxiInfo.LogicalUnit))
							{
								// An LU that is not an integer, such as "7x", makes int.Parse
								// throw, and that LU is then not assigned; the text was already
								// written to the registry above.
								try
								{
									IocUtility.AssignLu(int.Parse(pxiInfo.LogicalUnit));
								}
								catch
								{
								}
							}
							pxiInfo.WriteValuesToRegistry();
						} //if(InterfaceSectionRegistry != null)
					} //using (IoRegistry InterfaceSectionRegistry...
                    if (newInstrument)
                    {
                     	s_nbrPxiInterfaces++;
                    }
				} //using(IoRegistry hardwareRegistry...)
			}
			return result;
		}

		/// <summary>
		/// Needs the exact IocInterfacePxi type and a free section name from IocUtility. If either
		/// is missing, nothing is written and 0 is returned.
		/// </summary>
		public static int AddInterfaceEntry(IocInterface info)
		{
			int result = 0;
			string intfSectionName;
			if( (info.GetType()==typeof(IocInterfacePxi))
					&& IocUtility.GetAvailableIntfSection(out intfSectionName))
			{
				result = UpdateInterfaceEntry(intfSectionName,ref info);
			}
			return result;
		}

		public static int GetInterfaceCount()
		{
			return 1;
		}
		/// <summary>
		/// Offers at most one interface when any device is discovered, minus the configured count.
		/// For example, 3 devices with 0 configured gives 1, 3 devices with 1 configured gives 0,
		/// and no devices with 1 configured gives -1.
		/// </summary>
		public static int GetUnconfiguredInterfaceCount()
		{
            int pxiDevices = s_modInstDiscovery.DeviceArray.Length;
            int nbrIntfs = (pxiDevices > 0) ? 1 : 0;
            return nbrIntfs - s_nbrPxiInterfaces;
		}
		/// <summary>
		/// Returns an empty array unless the count is positive; because the count is at most 1, at
		/// most one candidate is built.
		/// </summary>
		public static void GetUnconfiguredInterfaces(out IocInterface[] info)
		{
			info = new IocInterfacePxi[0];
			int nbrAvailableNewIntfs = GetUnconfiguredInterfaceCount ();
			if(nbrAvailableNewIntfs>0)
			{	
				info = new IocInterfacePxi[nbrAvailableNewIntfs];	// array but interface count currently limited to 1
				for (int i=0;i<nbrAvailableNewIntfs;i++)			// Interfaces currently limited to 1 
				{
					IocInterfacePxi intfInfo;
					GetUnconfiguredInterface(out intfInfo);
					info[i] = intfInfo;
				}
			}
		}

		/// <summary>
		/// Builds a candidate from the default interface number. The SICL name is the alias prefix
		/// plus a number and the VISA name is "PXI" plus the same number, and the number is stepped
		/// until IocUtility reports both names free.
		/// </summary>
		private static void GetUnconfiguredInterface(out IocInterfacePxi info)
		{
			info = new IocInterfacePxi(s_defaultInterfaceNumber);
        
			string siclBase = s_aliasDriverName;
			string visaBase = "PXI";
			int pxiNbr =info.PxiInterfaceNumber;
			string siclName = string.Format("{0}{1}",siclBase,pxiNbr);   
			string visaName = string.Format("{0}{1}",visaBase,pxiNbr);   
			// The names are rebuilt before pxiNbr is incremented, so they trail it by one.
			// Example: starting at 0 with pxi0 taken, the names go pxi0, then pxi1, and the loop
			// ends with pxiNbr at 2.
			while(!IocUtility.SiclInterfaceNameAvailable(siclName) || !IocUtility.VisaInterfaceNameAvailable(visaName))
			{
				siclName = string.Format("{0}{1}",siclBase,pxiNbr);   
				visaName = string.Format("{0}{1}",visaBase,pxiNbr);   
				pxiNbr++;
			}
			info.SiclInterfaceId = siclName;
			info.VisaInterfaceId = visaName;
			// False only when pxiNbr is still 0, which means the loop never ran on a start of 0.
			info.Exported = ! (pxiNbr==0);

			// Logical units are searched upward from 70 until IocUtility reports one free, and
			// that one is stored as text.
			const int luBase = 70; 
			int lu=luBase;
			while(!IocUtility.LuAvailable(lu))
			{
				lu++;
			}
			info.LogicalUnit = lu.ToString();
			info.VisaInterfaceType = s_visaIntfType;
		}

		/// <summary>
		/// Writes the alias and PARAMS entries, then resets the count, which later Validate and
		/// Update calls raise again. Returns 1.
		/// </summary>
		public static int InitializeDll()
		{
			AddAliasEntries();
			AddParamsEntries();
			s_nbrPxiInterfaces = 0;
			return 1;
		}
        public static void UninitializeDll()
        {
        }

        private static void AddAliasEntries()
		{
			using (IoRegistry hardwareRegistry = new IoRegistry())
			{
				using (IoRegistry aliasSectionRegistry = hardwareRegistry.CreateSubKey ("Aliases"))
				{
					if (aliasSectionRegistry != null)
					{
						aliasSectionRegistry.SetValue (s_aliasDriverName, s_driverName);
					}
				}
			} 
		}

		private static void AddParamsEntries()
		{
			using (IoRegistry hardwareRegistry = new IoRegistry())
			{
				using (IoRegistry paramsSectionRegistry = hardwareRegistry.CreateSubKey ("PARAMS"))
				{
					if (paramsSectionRegistry != null)
					{
						// Lists the driver's fields in order: LU, Name, Interface, two NotUsed
						// slots, then PxiInterfaceNumber. UpdateInterfaceEntry writes the named
						// ones.
						paramsSectionRegistry.SetValue (s_driverName, "LU,Name,Interface,NotUsed,NotUsed,PxiInterfaceNumber");
					}
				}
			} 
		}

    }// end of class
}// end of namespace
