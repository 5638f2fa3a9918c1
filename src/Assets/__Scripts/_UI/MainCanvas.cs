/// <summary>
/// A singleton through which other code reaches the gameplay popup.
/// </summary>
public class MainCanvas : Singleton<MainCanvas>
{
    public PopupGameplay popupGameplay;
}
