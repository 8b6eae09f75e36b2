/*
 * Holds up to five clickable child areas of type A, built from up to five D descriptions parsed
 * from area elements. run creates one A per stored description, gives it its data and the matching
 * action from the caller's list, and adds it as a child. clear clears every built child. The bar
 * and its data both expose one-based indexers that return null outside 1 to 5 or for an empty
 * slot.
 */
using System;
using System.Xml;

using dalnetix.Data;

namespace dalnetix.UI.Panel
{
	public class CActionBar<A, D> : CBaseArea 
	where A : CBaseClickArea, new()
	where D : CBaseClickArea.Data, new()
	{
		private const byte areasCapacity = 5;
				
		private Data data;
		private A[] areas = new A[areasCapacity];
		
		public CActionBar() { }		
		public CActionBar(Data data) : base (data) { this.data = data; }				
		
		/**
		 * 		 
		 * Methods & Properties...
		 * 
		**/
		
		/**
		 * One base addressation
		 */
		public A this[int i] {
			get {
				// For example, i = 1 reads areas[0], and i = 6 returns null.
				return IsValidIndex(i) ? areas[i - 1] : default(A);
			}
		}
						
		private bool IsEmpty { get { return areas.Length == 0; } }
		
		private bool IsValidIndex (int index)
		{
			return !IsEmpty && index > 0 && index <= areas.Length;
		}
		
		/** 
		 * 		 
		 * System callbacks...
		 * 
		**/
						
		public virtual void run (params Action<System.Windows.Point>[] actions)
		{		
			base.run();
			
			try {
								
				// insert/build up children...
				for(int i = 0, l = data.AreasData.Length; i < l; i++) {
					// actions[i] pairs with the i-th slot, so an empty slot still uses up its
					// action. Fewer actions than filled slots throws IndexOutOfRangeException,
					// which is logged and stops building the rest.
					D d = data.AreasData[i];
					
					if (d != null) {
						A a = new A();
						a.SetData(d);
						Children.Add(a);
						a.run(actions[i]);
						areas[i] = a;
					}
				}
				
			} catch (IndexOutOfRangeException ex) {
				CLog.logError(GetType().FullName, ex);
			} catch (Exception ex) {
				CLog.logError(GetType().FullName, ex);
			}
		}
		
		public override void clear()
		{			
			try {
				
				// kill event handlers...
				for(int i = 0, l = data.AreasData.Length; i < l; i++) {
					// Slots with no built area stay null and are skipped.
					A a = areas[i];
					
					if (a != null) {
						a.clear();
						a = null;
					}

				}
				
			} catch (IndexOutOfRangeException ex) {
				CLog.logError(GetType().FullName, ex);
			} catch(Exception ex) {
				CLog.logError(GetType().FullName, ex);
			} finally {
				base.clear();				
			}
				
		}
		
		public class Data : CBaseClickArea.Data 
		{
			/// <summary>
			/// Next free slot for LoadDataAdditions; it advances only when a description is stored.
			/// </summary>
			private int index = 0;
			private D[] areasData = new D[areasCapacity];
			
			public Data(XmlReader xml) : base(xml) {  }
			
			public D this[int i] {
				get {
					return IsValidIndex(i) ? areasData[i - 1] : default(D);
				}
			}
			
			internal D[] AreasData { get { return areasData; } }
			
			private bool IsEmpty { get { return areasData.Length == 0; } }
			
			private bool IsValidIndex (int index)
			{
				return !IsEmpty && index > 0 && index <= areasData.Length;
			}
			
			protected override void LoadDataAdditions(XmlReader xml)
			{
				while (xml.Read()) {
					switch (xml.NodeType) {
					case XmlNodeType.Element:
						switch (xml.Name) {
						case "area":
							// Area elements past the fifth are skipped; for example, seven give
							// slots 1 to 5 and the last two are dropped.
							if (index >= areasData.Length)
								break; // only areasCapacity areas
							using (XmlReader subxml = xml.ReadSubtree()) {
								D d = new D();
								// Each description parses only its own subtree, and disposing that
								// reader moves the outer reader to the element's end.
								d.LoadData(subxml);
								areasData[index++] = d;								
							}
							break;
						}
						break;								
					}
				}
			}
		}
	}
}
