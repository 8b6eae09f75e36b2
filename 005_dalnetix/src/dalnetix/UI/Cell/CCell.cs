/*
 * A Canvas cell positioned and sized from a Data description read from XML, optionally drawing a
 * border icon. Construction applies the layout, Run adds content at a given top inside the cell,
 * and Clear removes it. Data parsing handles the border element itself and hands every other
 * element's subtree to the virtual LoadDataAdditions, so each subclass's Data picks out its own
 * elements.
 */
namespace dalnetix.UI.Cell
{
	using System;
	using System.Xml;
	using System.Windows;
	using System.Windows.Controls;
	using dalnetix.UI.Extension;

	public class CCell : Canvas
	{
		private Data data;

		private CIconVector border;

		public CCell()
			: base()
		{
		}

		public CCell(Data data)
			: this(data, data.Top)
		{
		}

		/// <summary>
		/// Here top sets the cell's place in its parent and may differ from data.Top; the top given
		/// later to Run is measured within the cell.
		/// </summary>
		public CCell(Data data, int top)
			: base()
		{
			Initialize(data, top);
		}

		public virtual void Run(int top)
		{
			try
			{
				if (data != null && data.BorderData != null)
				{
					border = new CIconVector(data.BorderData);
					border.SetValue(Canvas.TopProperty, (double)top);
					border.run(this);
				}
			}
			catch (Exception exception)
			{
				CLog.logError(GetType().FullName, exception);
			}
		}

		public virtual void Clear()
		{
			try
			{
				if (border != null)
				{
					border.clear();
					border = null;
				}
			}
			catch (Exception exception)
			{
				CLog.logError(GetType().FullName, exception);
			}
		}

		public virtual void HideContent()
		{
			foreach (UIElement element in Children)
				element.Collapse();
		}

		public virtual void ShowContent()
		{
			foreach (UIElement element in Children)
				element.Enable();
		}

		protected internal void Initialize(Data data, int top)
		{
			this.data = data;

			Width = data.Width;
			Height = data.Height;

			SetValue(Canvas.LeftProperty, (double)data.Left);
			SetValue(Canvas.TopProperty, (double)top);
		}

		public class Item
		{
			public Item()
				: base()
			{
			}

			public Item(int id)
				: base()
			{
				ID = id;
			}

			public int ID { get; set; }
		}

		public class Data
		{
			private int left;
			private int top;
			private int width;
			private int height;
			private int slots;

			public Data()
				: base()
			{
			}

			public Data(XmlReader xml)
			{
				LoadData(xml);
			}

			public CIconVectorData BorderData { get; private set; }

			public int Left { get { return left; } }
			public int Top { get{ return top; } }
			public int Width { get { return width; } }
			public int Height { get { return height; } }
			public int Slots { get { return slots; } }

			protected internal void LoadData(XmlReader xml)
			{
				xml.MoveToContent();
				if (xml.HasAttributes)
				{
					// Missing or non-numeric attributes leave 0, since TryParse writes 0 on
					// failure.
					int.TryParse(xml.GetAttribute("left"), out left);
					int.TryParse(xml.GetAttribute("top"), out top);
					int.TryParse(xml.GetAttribute("width"), out width);
					int.TryParse(xml.GetAttribute("height"), out height);
					int.TryParse(xml.GetAttribute("slots"), out slots);
				}

				while (xml.Read())
				{
					switch (xml.NodeType)
					{
						case XmlNodeType.Element:
							switch (xml.Name)
							{
								case "border":
									BorderData = new CIconVectorData(xml);
									break;
								default:
									// The subtree reader starts on this element, so an override
									// sees the element itself first. Disposing it leaves the outer
									// reader at that element's end, and the loop continues with
									// the next element.
									using (var subtree = xml.ReadSubtree())
										LoadDataAdditions(subtree);
									break;
							}
							break;
						default:
							break;
					}
				}
			}

			/// <summary>
			/// This is called while the base constructor is still running, so overrides must not
			/// rely on subclass constructor bodies.
			/// </summary>
			protected virtual void LoadDataAdditions(XmlReader xml)
			{
			}
		}
	}
}
