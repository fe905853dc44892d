/*
 * Shared enums for control type, item state and type, facing, player emotion, player state and
 * player colour. The explicit values fix each member's integer.
 */
namespace EvbeNia
{
    public enum ControlType
    {
        Keyboard = 0,
        Controller = 1,
        None = 2,
    }

    public enum ItemState
    {
        Stationary = 0,
        Carried = 1,
        Tossed = 2,
        NULL = 3,
    }

    public enum ItemType
    {
        Heart = 0,
        Dummies = 1,
        Kittens = 2,
        Skull = 3,
        Idol = 4,
        Eyes = 5,
        Chicken = 6,
        Snitch = 7,
        Bomb = 8,
        NULL = 9,
    }

    public enum Orientation
    {
        Left = 0,
        Right = 1,
    }

    public enum PlayerEmotion
    {
        Normal = 0,
        Angry = 1,
        Happy = 2,
    }

    /// <summary>
    /// The dust and dash effects read Dashing to switch their particles, and Stunned stops dust.
    /// </summary>
    public enum PlayerState
    {
        Normal = 0,
        Dashing = 1,
        Stunned = 2,
    }

    public enum PlayerType
    {
        Green = 0,
        Red = 1,
        Blue = 2,
        Purple = 3,
    }
}
