/*
 * Fills chart bar data sets from a fixed two-row table, and a SimulationData can override any
 * single point. Each appended archive configuration adds one DataSet. RequestData walks those sets
 * in order and numbers them as layers from 1. It fills each set with 24, 7, 28 or 52 points
 * depending on the requested type, then raises OnData, OnRequestComplete and OnCurrentValue for
 * that layer. The fill methods raise OnDataValue for every point as it is added.
 */
using System.Collections.Generic;

namespace dalnetix.UI.Module.Chart
{
	public class SimulationDataSource : DataSource
	{
		/// <summary>
		/// Optional per-point overrides; when null, the fill methods keep the table values.
		/// </summary>
		private SimulationData simulationData;
		private List<ArchiveDataSetConfiguration> archiveConfigs;

		public SimulationData SimulationData {
			get {
				return simulationData; 
			}
			set {
				simulationData = value;
			}
		}
		
		public SimulationDataSource () 
		{
			archiveConfigs = new List<ArchiveDataSetConfiguration>(); 
		}
		
		/// <summary>
		/// RequestData numbers sets by their position, while GetArchiveConfigurationByLayer matches
		/// on each configuration's Layer property. Each configuration's Layer must therefore equal
		/// the position of the set appended with it.
		/// </summary>
		public void AppendArchive (ArchiveDataSetConfiguration ac)
		{
			archiveConfigs.Add (ac);
			DataSet ds = new DataSet (ac.ArchiveID);
			this.AppendDataSet (ds);
		}
		
		/// <summary>
		/// The row is layer - 1 and the column is the point index, so layers must be 1 or 2 and
		/// counts at most 52.
		/// </summary>
		private static double[,] data = new double[2,52] {
			{90,95,100,94,90,85,80,85,78,75,70,71,55,52,40,33,28,22,19,20,16,12,9,3,8,5,8,19,  22,36,30,32,24,44,45,49,61,55,54,52,66,67,78,80,84,86,89,92,93,92,96,92},
			{5,6,5,7,9,12,18,15,20,26,25,30,41,39,48,42,50,58,65,60,65,70,73,75,78,80,79,74,70,65,  78,66,55,59,62,45,44,31,35,29,27,25,24,20,18,11,7,8,3,4,8,3 }
		};				
		
		/// <summary>
		/// For a type not listed, the set is left as it was, but all three events still fire for
		/// it.
		/// </summary>
		public override void RequestData (DataSourceType type)
		{			
			int arch_no = 1;
			foreach (DataSet ds in datasets) {
				switch (type) {
				case DataSourceType.bar_24h:
					this.RequestSimulationData24h (ds, arch_no, 24);
				break;
				case DataSourceType.bar_7d:
					this.RequestSimulationData7d (ds, arch_no, 7);
				break;
				case DataSourceType.bar_28d:
					this.RequestSimulationData28d (ds, arch_no, 28);
				break;
				case DataSourceType.bar_52w:
					this.RequestSimulationData52w (ds, arch_no, 52);
				break;
				default:					
					break;
				}
				if (OnData != null) {
					OnData (arch_no, ds);
				}
				// Raised once per data set, not once per call.
				if (OnRequestComplete != null) {
					OnRequestComplete ();
				}
				
				// A configuration must exist for every layer. Its names are cleared before
				// OnCurrentValue, so receivers get the current value without a name.
				ArchiveDataSetConfiguration conf = GetArchiveConfigurationByLayer(arch_no);
				conf.CurrentValue.ShortName = null;
				conf.CurrentValue.Name = null;						
				if (OnCurrentValue != null) {
					OnCurrentValue(arch_no, conf.CurrentValue);
				}
				arch_no++;
				
			}			
		}
		
		/// <summary>
		/// Clears the set, then builds count points whose two time parts come from GetHour with
		/// position i - 1. For layer 2 and i 0, the value starts as data[1,0] and is kept unless
		/// SimulationData has a bar_24h serial for layer 2 with at least one value.
		/// </summary>
		public void RequestSimulationData24h (DataSet ds, int layer, int count) {			
			ds.Values.Clear ();
			
			for (int i = 0; i < count; i++) {
				DataValue dv = new DataValue (data[layer - 1 ,i],
				                              GetHour (count, i - 1, false),
				                              GetHour (count, i - 1, true));
				
				if (SimulationData != null) {
					dv.Value = SimulationData.GetValue(DataSourceType.bar_24h, layer, i, dv.Value);
				}
																			
				ds.Values.Add (dv);
				if (OnDataValue != null) {
					OnDataValue (layer, dv);
				}
			}
		}
		
		/// <summary>
		/// Same pattern as the 24h fill, with time parts from GetWeekDay and overrides looked up
		/// under bar_7d.
		/// </summary>
		public void RequestSimulationData7d (DataSet ds, int layer, int count) {
			ds.Values.Clear ();
			
			for (int i = 0; i < count; i++) {
				DataValue dv = new DataValue (data[layer - 1 ,i],
				                              GetWeekDay (count, i - 1, false),
				                              GetWeekDay (count, i - 1, true));
				
				if (SimulationData != null) {
					dv.Value = SimulationData.GetValue(DataSourceType.bar_7d, layer, i, dv.Value);
				}
				
				ds.Values.Add (dv);
				if (OnDataValue != null) {
					OnDataValue (layer, dv);
				}
			}
		}
		
		/// <summary>
		/// Also uses GetWeekDay, over 28 points, with overrides looked up under bar_28d.
		/// </summary>
		public void RequestSimulationData28d (DataSet ds, int layer, int count) {			
			ds.Values.Clear ();
			
			for (int i = 0; i < count; i++) {				
				DataValue dv = new DataValue (data[layer - 1 ,i],
				                              GetWeekDay (count, i - 1, false),
				                              GetWeekDay (count, i - 1, true));

				if (SimulationData != null) {
					dv.Value = SimulationData.GetValue(DataSourceType.bar_28d, layer, i, dv.Value);
				}
				
				ds.Values.Add (dv);
				if (OnDataValue != null) {
					OnDataValue (layer, dv);
				}
			}
		}
		
		/// <summary>
		/// Unlike the other fills, GetCalendarWeek receives i itself rather than i - 1.
		/// </summary>
		public void RequestSimulationData52w (DataSet ds, int layer, int count) {			
			ds.Values.Clear ();
			
			for (int i = 0; i < count; i++) {
				DataValue dv = new DataValue (data[layer - 1 ,i],
				                              GetCalendarWeek (i, false),
				                              GetCalendarWeek (i, true));
				
				if (SimulationData != null) {
					dv.Value = SimulationData.GetValue(DataSourceType.bar_52w, layer, i, dv.Value);
				}
				
				ds.Values.Add (dv);
				if (OnDataValue != null) {
					OnDataValue (layer, dv);
				}
			}
		}
		
		/// <summary>
		/// Returns the first configuration whose KoID equals id, or null when none does.
		/// </summary>
		public ArchiveDataSetConfiguration GetArchiveConfigurationByKoID(int id) {
			foreach (ArchiveDataSetConfiguration conf in archiveConfigs) {
				if (conf.KoID == id){
					return conf;
				}
			}
			return null;
		}
		
		private ArchiveDataSetConfiguration GetArchiveConfigurationByLayer(int id) {
			foreach (ArchiveDataSetConfiguration conf in archiveConfigs) {
				if (conf.Layer == id){
					return conf;
				}
			}
			return null;
		}
	}
}
