namespace CalnoRo.Interfaces
{
    /// <summary>
    /// Implemented by each platform project and registered with the DependencyService.
    /// </summary>
    public interface INativeHelper
    {
        void ShowToast(string message);

        void QuitApplication();
    }
}
