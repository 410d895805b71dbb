/// <summary>
/// Declares an Action subtype with no members of its own, so all its behavior comes from Action.
/// </summary>
public class IdleAction : Action
{
}
