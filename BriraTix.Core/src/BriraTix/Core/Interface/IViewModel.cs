namespace BriraTix.Core.Interface
{
    /// <summary>
    /// A view model built with its view (ViewModelBase); views hand theirs out as this type.
    /// </summary>
    public interface IViewModel
    {
    }
}
