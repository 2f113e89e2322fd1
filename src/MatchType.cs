/// <summary>
/// Names each kind of match with its size and a score factor. GetByMatchCounts picks one from the
/// matching counts in each direction; it checks the larger shapes first and returns null when no
/// count reaches 2.
/// </summary>
public class MatchType
{
    public MatchType ( string title, int size, float scoreCoef )
    {
        this.title = title;
        this.size  = size;

        this.scoreCoef = scoreCoef;
    }

    public string title { get; private set; }
    public int    size  { get; private set; }

    public float scoreCoef { get; private set; }

    public static MatchType LINE_OF_THREE    = new MatchType ( "line of three",    3, 1.0f );
    public static MatchType LINE_OF_FOUR_HOR = new MatchType ( "line of four hor", 4, 1.5f );
    public static MatchType LINE_OF_FOUR_VER = new MatchType ( "line of four ver", 4, 1.5f );
    public static MatchType FIGURE_OF_FIVE   = new MatchType ( "figure of five",   5, 2.0f );
    public static MatchType LINE_OF_FIVE     = new MatchType ( "line of five",     5, 2.0f );

    /// <summary>
    /// The order of the checks matters. Counts of 3 and 2 give FIGURE_OF_FIVE, because both being
    /// at least 2 is tested before either being at least 3. Counts of 1 and 1 give null.
    /// </summary>
    public static MatchType GetByMatchCounts ( int horCounts, int verCounts )
    {
        if ( horCounts >= 4 || verCounts >= 4 )
        {
            return LINE_OF_FIVE;
        }

        if ( horCounts >= 2 && verCounts >= 2 )
        {
            return FIGURE_OF_FIVE;
        }

        if ( verCounts >= 3 )
        {
            return LINE_OF_FOUR_VER;
        }

        if ( horCounts >= 3 )
        {
            return LINE_OF_FOUR_HOR;
        }

        if ( horCounts >= 2 || verCounts >= 2 )
        {
            return LINE_OF_THREE;
        }

        return null;
    }
}
