// Stand-in for the Deveel.Math library (not served): the rounding modes that 009 passes to SetScale and Divide.
namespace Deveel.Math
{
    public enum RoundingMode
    {
        /// <summary>Away from zero.</summary>
        Up,
        /// <summary>Towards zero.</summary>
        Down,
        /// <summary>To the nearest neighbour; a tie goes away from zero.</summary>
        HalfUp,
        /// <summary>To the nearest neighbour; a tie goes towards zero.</summary>
        HalfDown,
        /// <summary>To the nearest neighbour; a tie goes to the even neighbour.</summary>
        HalfEven,
    }
}
