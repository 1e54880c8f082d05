/*
 * Sorts project systems into four pick lists: heating supply, heating return, cooling supply and
 * cooling return. Each list starts with a placeholder entry at index 0. The platform flag, read
 * once in the constructor, decides how preselection works and what counts as a completed choice.
 * On AutoCAD, preselected supply systems set the starting heating and cooling supply indexes. The
 * Is…Selected methods then check the Selected* properties that the view sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelviLix.Plugins.Models;
using static BelviLix.Plugins.Models.CustomerData;
using BelviLix.Plugins.Models.Ventilation;


namespace BelviLix.Plugins.Application.ViewModels
{
	public class AirDevicePipingSystemsSelectionViewModel
	{
		public List<BelviLixProjectSystem> HeatingSupplySystems { get; set; } = new List<BelviLixProjectSystem>();
		public List<BelviLixProjectSystem> HeatingReturnSystems { get; set; } = new List<BelviLixProjectSystem>();
		public List<BelviLixProjectSystem> CoolingSupplySystems { get; set; } = new List<BelviLixProjectSystem>();
		public List<BelviLixProjectSystem> CoolingReturnSystems { get; set; } = new List<BelviLixProjectSystem>();

		public AirDevicePipingSystemsSelectionViewModel(bool pipesSelected, List<BelviLixProjectSystem> allSystems, List<BelviLixProjectSystem> preSelectedSystems)
		{
			// Exactly one of RevitPlatform and AutoCadPlatform becomes true, so the selection
			// checks below follow only one branch.
			if (CustomerSpecificData.PlatformSettings.IsRevit)
			{
				RevitPlatform = true;
			}
			else
			{
				AutoCadPlatform = true;
			}

			UserHasSelectedPipes = pipesSelected;
			AllSystems = allSystems;
			PreSelectedSystems = preSelectedSystems;

			// The placeholder at index 0 means "no system". For this reason IndexOfPreSelected
			// starts searching at 1 and never returns 0.
			HeatingSupplySystems.Add(BelviLixProjectSystem.DummySystem("", MagiDefines.EWA_SystemType.SYST_NONE, Utils.PipeSystemType.SYSTYPE_NONE));
			HeatingReturnSystems.Add(BelviLixProjectSystem.DummySystem("", MagiDefines.EWA_SystemType.SYST_NONE, Utils.PipeSystemType.SYSTYPE_NONE));
			CoolingSupplySystems.Add(BelviLixProjectSystem.DummySystem("", MagiDefines.EWA_SystemType.SYST_NONE, Utils.PipeSystemType.SYSTYPE_NONE));
			CoolingReturnSystems.Add(BelviLixProjectSystem.DummySystem("", MagiDefines.EWA_SystemType.SYST_NONE, Utils.PipeSystemType.SYSTYPE_NONE));

			foreach (BelviLixProjectSystem system in AllSystems)
			{
				// Only supply and return systems are sorted; all other system types are ignored.
				// Within each, a system of type SYSTYPE_EMPTY goes into both the heating and the
				// cooling list.
				switch (system.SystemTypeID)
				{
					case MagiDefines.EWA_SystemType.SYST_SUPPLY:
						switch (system.PipeSystemType)
						{
							case Utils.PipeSystemType.SYSTYPE_HEATING_SUPPLY:
								HeatingSupplySystems.Add(system);
								break;
							case Utils.PipeSystemType.SYSTYPE_BTYPE:
								CoolingSupplySystems.Add(system);
								break;
							case Utils.PipeSystemType.SYSTYPE_EMPTY:
								HeatingSupplySystems.Add(system);
								CoolingSupplySystems.Add(system);
								break;
							default:
								break;
						}				
						break;
					case MagiDefines.EWA_SystemType.SYST_RETURN:
						switch (system.PipeSystemType)
						{
							case Utils.PipeSystemType.SYSTYPE_HEATING_SUPPLY:
								HeatingReturnSystems.Add(system);
								break;
							case Utils.PipeSystemType.SYSTYPE_BTYPE:
								CoolingReturnSystems.Add(system);
								break;
							case Utils.PipeSystemType.SYSTYPE_EMPTY:
								HeatingReturnSystems.Add(system);
								CoolingReturnSystems.Add(system);
								break;
							default:
								break;
						}
						break;
				}
			}

			// Preselection is applied only on AutoCAD. On Revit, and for both return lists, the
			// indexes stay at their default of 0, which is the placeholder.
			if(PreSelectedSystems != null && PreSelectedSystems.Any())
			{
				if (AutoCadPlatform)
				{
					// Both counts include only supply systems, so preselected return systems have
					// no effect here.
					int heatingSupplySystems = PreSelectedSystems.Count(sys => sys.PipeSystemType == Utils.PipeSystemType.SYSTYPE_HEATING_SUPPLY && sys.SystemTypeID == MagiDefines.EWA_SystemType.SYST_SUPPLY);
					int coolingSupplySystems = PreSelectedSystems.Count(sys => sys.PipeSystemType == Utils.PipeSystemType.SYSTYPE_BTYPE && sys.SystemTypeID == MagiDefines.EWA_SystemType.SYST_SUPPLY);

					// The selection is distinctive when at most one heating and at most one
					// cooling supply system are preselected, and there is at least one of them.
					// For example, (1,0), (0,1) and (1,1) qualify, while (2,0) or (0,0) do not.
					if((heatingSupplySystems == 1 && coolingSupplySystems == 0) || (heatingSupplySystems == 0 && coolingSupplySystems == 1) || (heatingSupplySystems == 1 && coolingSupplySystems == 1))
					{
						DistinctiveSelection = true;
					}
					// An index is set only when exactly one matching system is preselected. With
					// two or more, the index stays at 0.
					if (heatingSupplySystems == 1)
					{
						// The index of the preselected system in its list; index 1 if it is not listed.
						HeatingSupplyIndex = IndexOfPreSelected(HeatingSupplySystems, PreSelectedSystems.First(sys => sys.PipeSystemType == Utils.PipeSystemType.SYSTYPE_HEATING_SUPPLY && sys.SystemTypeID == MagiDefines.EWA_SystemType.SYST_SUPPLY));
					}
					if (coolingSupplySystems == 1)
					{
						CoolingSupplyIndex = IndexOfPreSelected(CoolingSupplySystems, PreSelectedSystems.First(sys => sys.PipeSystemType == Utils.PipeSystemType.SYSTYPE_BTYPE && sys.SystemTypeID == MagiDefines.EWA_SystemType.SYST_SUPPLY));
					}
				}
			}
		}

		private static int IndexOfPreSelected(List<BelviLixProjectSystem> systems, BelviLixProjectSystem preSelected)
		{
			// FindIndex starts at 1 to skip the placeholder. This is valid even when the list
			// holds only the placeholder, because a start index equal to Count is allowed. A
			// system matches if it is the same object or has the same ID. When nothing matches,
			// FindIndex returns -1, which becomes 1.
			int index = systems.FindIndex(1, sys => sys == preSelected || sys.ID == preSelected.ID);
			return index > 0 ? index : 1;
		}

		public bool DistinctiveSelection { get; set; }
		public bool RevitPlatform { get; set; }
		public bool AutoCadPlatform { get; set; }
		public bool UserHasSelectedPipes { get; set; }
		public List<BelviLixProjectSystem> PreSelectedSystems { get; set; }
		public List<BelviLixProjectSystem> AllSystems { get; set; }

		public int HeatingSupplyIndex { get; set; }
		public int HeatingReturnIndex { get; set; }
		public int CoolingSupplyIndex { get; set; }
		public int CoolingReturnIndex { get; set; }

		public BelviLixProjectSystem SelectedHeatingSupplySystem { get; set; }
		public BelviLixProjectSystem SelectedHeatingReturnSystem { get; set; }

		public BelviLixProjectSystem SelectedCoolingSupplySystem { get; set; }
		public BelviLixProjectSystem SelectedCoolingReturnSystem { get; set; }


		/// <summary>
		/// On AutoCAD a heating supply system is enough. On Revit, both supply and return must be
		/// set. A selection with ID "-1" counts as unset.
		/// </summary>
		public bool IsHeatingSystemSelected()
		{
			if (AutoCadPlatform)
			{
				if (SelectedHeatingSupplySystem != null && SelectedHeatingSupplySystem.ID != "-1")
				{
					return true;
				}
			}
			if (RevitPlatform)
			{
				if (SelectedHeatingSupplySystem != null && SelectedHeatingReturnSystem != null && SelectedHeatingSupplySystem.ID != "-1" && SelectedHeatingReturnSystem.ID != "-1")
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Follows the same platform rules as IsHeatingSystemSelected, applied to the cooling
		/// selections.
		/// </summary>
		public bool IsCoolingSystemSelected()
		{
			if (AutoCadPlatform)
			{
				if (SelectedCoolingSupplySystem != null && SelectedCoolingSupplySystem.ID != "-1")
				{
					return true;
				}
			}
			if (RevitPlatform)
			{
				if (SelectedCoolingSupplySystem != null && SelectedCoolingReturnSystem != null && SelectedCoolingSupplySystem.ID != "-1" && SelectedCoolingReturnSystem.ID != "-1")
				{
					return true;
				}
			}

			return false;
		}
	}
}
