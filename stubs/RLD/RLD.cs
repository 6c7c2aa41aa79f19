// Plain stand-in for the two types of the outside RLD library that src/RLD names and nothing calls.
namespace RLD
{
    public class YesNoAnswer
    {
    }

    public interface IUndoRedoAction
    {
    }
}
