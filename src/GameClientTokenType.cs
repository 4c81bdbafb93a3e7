/*
 * The kind of client token that APIMan's request body names.
 */
public enum GameClientTokenType
{
}
