/// <summary>
/// Shared string IDs for the ball, cannon and background item categories.
/// </summary>
public class CategoryDef
{
    public const string Ball        = "ball";
    public const string Cannon      = "cannon";
    public const string Background  = "background";
}
