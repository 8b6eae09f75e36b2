/*
 * A list row cell that adds a text line and an icon to the base border and is filled from an Item
 * via Load. Its Data reads text and icon elements out of the subtrees the base parser hands over
 * and passes anything else on down the chain. Create attaches the cell to a parent before Run(0)
 * builds its children, and SetContent and ShowContent rewrite the shown text and icon directly.
 */
namespace dalnetix.UI.Cell
{
	using System;
	using System.Xml;
	using System.Windows.Controls;
	using dalnetix.UI.Extension;

	public class CListCell : CCell
	{
		/// <summary>
		/// A typed copy of the data, kept here because CCell's field is private; it is set by
		/// Initialize.
		/// </summary>
		private Data data;
		private CText text;
		private CIconVector icon;
		private Item item;

		public CListCell()
			: base()
		{
		}

		public CListCell(Data data)
			: this(data, data.Top)
		{
		}

		public CListCell(Data data, int top)
			: base(data, top)
		{
			Initialize(data, top);
		}

		public static CListCell Create(Data data, Panel parent)
		{
			// With null data an empty cell is made, and Run then adds nothing.
			var cell = data != null ? new CListCell(data) : new CListCell();
			parent.Children.Add(cell);
			cell.Run(0);

			return cell;
		}

		public CText Text { get { return text; } protected set { text = value; } }
		public CIconVector Icon { get { return icon; } protected set { icon = value; } }
		public Item CurrentItem { get { return item; } protected set { item = value; } }

		public override void Run(int top)
		{
			base.Run(top);

			try
			{
				if (data != null && data.TextData != null)
				{
					text = new CText(data.TextData);
					text.SetValue(Canvas.TopProperty, (double)top);
					text.run(this);
				}

				if (data != null && data.IconData != null)
				{
					icon = new CIconVector(data.IconData);
					// The icon starts hidden and is shown by Load only for active items.
					icon._visible = false;
					icon.SetValue(Canvas.TopProperty, (double)top);
					icon.run(this);
				}
			}
			catch (Exception exception)
			{
				CLog.logError(GetType().FullName, exception);
			}
		}

		public override void Clear()
		{
			base.Clear();

			try
			{
				if (text != null)
				{
					text.clear();
					text = null;
				}
				if (icon != null)
				{
					icon.clear();
					icon = null;
				}
			}
			catch (Exception exception)
			{
				CLog.logError(GetType().FullName, exception);
			}
		}

		public virtual void Load(Item item)
		{
			this.item = item;

			// A null item leaves the cell in the state Disable sets. Otherwise the cell is enabled
			// and accepts input only when the item is active.
			this.Disable();
			if (item != null)
			{
				if (text != null)
					text._text = item.Text;
				if (icon != null)
				{
					icon._icon = item.Icon;
					icon._visible = item.Active;
				}

				this.Enable();
				IsEnabled = item.Active;
			}
		}
		
		public virtual void ClearContent()
		{
			if (icon != null)
				icon.ClearContent();
			if (text != null)
				text.ClearContent();
		}

		public void SetContent(string text)
		{
			// Run must have created the text before this is called, and for the overload below the
			// icon too.
			this.text._text = text;
		}
		public void SetContent(string icon, string text)
		{
			this.icon._icon = icon;
			this.text._text = text;
		}

		public void ShowContent(string text)
		{
			SetContent(text);
			// The base ShowContent enables every child, including an icon that Load had hidden.
			ShowContent();
		}
		public void ShowContent(string icon, string text)
		{
			SetContent(icon, text);
			ShowContent();
		}

		protected internal void Initialize(Data data, int top)
		{
			base.Initialize(data, top);
			this.data = data;
		}

		public class Item : CCell.Item
		{
			public Item()
				: base()
			{
			}
			public Item(int id)
				: this(id, null, null)
			{
			}
			public Item(int id, string text)
				: this(id, null, text)
			{
			}
			/// <summary>
			/// The id is the text's hash, so equal texts share an id; with null text it is the
			/// current UTC millisecond, from 0 to 999.
			/// </summary>
			public Item(string text)
				: this(text != null ? text.GetHashCode() : DateTime.UtcNow.Millisecond, text)
			{
			}
			public Item(string icon, string text)
				: this(text != null ? text.GetHashCode() : DateTime.UtcNow.Millisecond, icon, text)
			{
			}
			public Item(int id, string icon, string text)
				: base(id)
			{
				Active = true;
				Icon = icon;
				Text = text;
			}

			public bool Active { get; set; }
			public string Icon { get; set; }
			public string Text { get; set; }
		}

		public class Data : CCell.Data
		{
			public Data()
				: base()
			{
			}

			public Data(XmlReader xml)
				: base(xml)
			{
			}

			public CTextData TextData { get; private set; }
			public CIconVectorData IconData { get; private set; }

			protected override void LoadDataAdditions(XmlReader xml)
			{
				// This is reached with a subtree whose first element is the one the base parser
				// could not place, such as text or icon itself.
				while (xml.Read())
				{
					switch (xml.NodeType)
					{
						case XmlNodeType.Element:
							switch (xml.Name)
							{
								case "text":
									TextData = new CTextData(xml);
									break;
								case "icon":
									IconData = new CIconVectorData(xml);
									break;
								default:
									using (var subtree = xml.ReadSubtree())
										base.LoadDataAdditions(subtree);
									break;
							}
							break;
						default:
							break;
					}
				}
			}
		}
	}
}
