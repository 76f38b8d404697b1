namespace CalnoRo.Helpers
{
    /// <summary>
    /// MvvmHelpers' collection, whose ReplaceRange swaps the whole contents with one change event.
    /// </summary>
    public class ObservableRangeCollection<T> : MvvmHelpers.ObservableRangeCollection<T>
    {
    }
}
