/*
 * Declares an empty player data class with no members or behaviour.
 */
namespace Assets.Scripts.Model.Player
{
    public class PlayerData
    {
    }
}
