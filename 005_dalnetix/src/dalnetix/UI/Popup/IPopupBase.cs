/*
 * Extends the shared popup interface with a way to hide a popup.
 */
namespace dalnetix.UI.Popup
{
    public interface IPopupBase : dalnetix.IPopupBase
    {    
        void Hide();

    }
}
