/*
 * The player's settings; none are read yet.
 */
public class GameSettings
{
}
