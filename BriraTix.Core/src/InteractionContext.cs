//<summary>
// Intended for use in remembering how a previous interaction took place
// between the whole system and the user.
// </summary>
public enum InteractionContext
{
 /// <summary>
 /// Numbered 0 to 2 in declaration order, so reordering changes their values.
 /// </summary>
 Mouse,
 GBT,
 Kiosk
}
