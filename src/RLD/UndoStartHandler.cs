namespace RLD
{
    // Event handler for IUndoRedoAction starting
    public delegate void UndoStartHandler(IUndoRedoAction action);
}
