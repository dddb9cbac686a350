/// <summary>
/// A state that can be saved and given back (MahjongLayout and MahjongGrid keep undo states this way).
/// </summary>
public interface IMemento
{
    IMemento createMementoFromCurrentState();
    bool restoreFromMemento(IMemento memento);
}
