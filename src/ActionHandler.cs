// Action mode plays as challenge.
public class ActionHandler : ChallengeHandler
{
}
