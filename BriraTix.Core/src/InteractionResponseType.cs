// Enumeration to be used to classify the type of dynamic behavior that implements
// a facilitator response in a question screen.

public enum InteractionResponseType
{
    /// <summary>
    /// Game is 0 and Question is 1, so reordering swaps their values.
    /// </summary>
    Game,
    Question,
    Multiple
}
