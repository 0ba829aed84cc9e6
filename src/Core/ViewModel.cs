/*
 * Abstract base type that navigation resolves and shows; it adds no members.
 */
namespace GalviRex.Core
{
    public abstract class ViewModel : ObservableObject
    {
    }
}
