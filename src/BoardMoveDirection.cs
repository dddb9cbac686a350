/// <summary>
/// Four pan directions plus UNDEFINED, each a shared static instance with a numeric id.
/// MahjongLayout.moveLayout matches them by reference, so a newly constructed direction with the
/// same id matches nothing.
/// </summary>
public class BoardMoveDirection	
{
    public static BoardMoveDirection MOVE_DIRECTION_UP = new BoardMoveDirection(2);
    public static BoardMoveDirection MOVE_DIRECTION_DOWN = new BoardMoveDirection(1);
    public static BoardMoveDirection MOVE_DIRECTION_RIGHT = new BoardMoveDirection(3);
    public static BoardMoveDirection MOVE_DIRECTION_LEFT = new BoardMoveDirection(4);
    public static BoardMoveDirection MOVE_DIRECTION_UNDEFINED = new BoardMoveDirection(0);

    private int id;

    public BoardMoveDirection(int p_id)
    {
        id = p_id;
    }

    /// <summary>
    /// Pairs ids 1 and 2, and 3 and 4; any other id yields UNDEFINED.
    /// </summary>
    public BoardMoveDirection getInvertDirection()
    {
        switch (id)
        {
            case 1: return MOVE_DIRECTION_UP;
            case 2: return MOVE_DIRECTION_DOWN;
            case 3: return MOVE_DIRECTION_LEFT;
            case 4: return MOVE_DIRECTION_RIGHT;
        }
        return MOVE_DIRECTION_UNDEFINED;
    }
}
