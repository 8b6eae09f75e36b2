namespace dalnetix.UI.Popup
{
    public interface IPopupBase
    {    
        void Hide();

        void onKeyDown(int key, bool isPrimary);
        void onKeyUp(int key, bool isPrimary);

    }
}
