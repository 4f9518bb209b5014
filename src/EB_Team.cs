/*
 * Sides a unit can belong to: world, two players, or enemy.
 */
#region EB_Team
public enum EB_Team
{
    World,
    Player1,
    Player2,
    Enemy,
}
#endregion
