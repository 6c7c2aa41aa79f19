/*
 * Tells whether an undo/redo operation is an undo or a redo.
 */
namespace RLD
{
    public enum UndoRedoOpType
    {
        Undo,
        Redo
    }
}
