/*
 * The button that closed a message box.
 */
public enum MessageBoxResult
{
    OK,
    Cancel
}
