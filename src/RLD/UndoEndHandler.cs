namespace RLD
{
    // Event handler for IUndoRedoAction completion
    public delegate void UndoEndHandler(IUndoRedoAction action);
}
