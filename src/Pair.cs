/// <summary>
/// Mutable holder for two values of possibly different types.
/// </summary>
public class Pair<T, U>
{
    public T First { get; set; }
    public U Second { get; set; }

    public Pair()
    {
    }

    public Pair(T first, U second)
    {
        this.First = first;
        this.Second = second;
    }
};
