/*
 * Enum-field attribute whose ToString returns the fixed text it was given.
 */
namespace dalnetix.Core.Attribute
{
	using System;

	public sealed class Label : Attribute
	{
		private string label;

		public Label(string label)
		{
			this.label = label;
		}

		public override string ToString()
		{
			return label;
		}
	}
}
