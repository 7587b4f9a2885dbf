namespace Ellalia.Mobile.AppXF.ViewModels
{
    /// <summary>
    /// What every screen's view model offers its view: the header and the bottom buttons.
    /// </summary>
    public interface IBaseViewModel
    {
        string HeaderTitle { get; set; }

        void MainMenuButtonPressed(string code);
    }
}
