namespace CalnoRo.Interfaces
{
    /// <summary>
    /// Implemented by each platform project and registered with the DependencyService.
    /// </summary>
    public interface IOrientationHandler
    {
        void ForceLandscape();

        void ForcePortrait();
    }
}
