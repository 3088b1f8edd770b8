namespace Sollalin.ViewModels
{
    /// <summary>
    /// Whose turn it is in a voice conversation.
    /// </summary>
    public enum AgentPhase
    {
        AgentSpeaking,
        UserSpeaking
    }
}
