/*
 * Fixes CActionBar to CCustomClickArea children and their data, adding no behavior of its own.
 */
namespace dalnetix.UI.Panel
{
	public sealed class CCustomActionBar : CActionBar<CCustomClickArea, CCustomClickArea.Data>
	{
		public CCustomActionBar() : base() {  }
		public CCustomActionBar(CActionBar<CCustomClickArea, CCustomClickArea.Data>.Data data) : base(data) {  }
	}
}
