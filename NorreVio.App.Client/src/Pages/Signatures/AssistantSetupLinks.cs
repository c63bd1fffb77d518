namespace NorreVio.App.Client.Pages.Signatures;

/// <summary>
/// Builds the conversational "set up your signature" prompts and the deep links that open a
/// consumer AI assistant with that prompt pre-filled, against the signature-focused NorreVio MCP server.
/// </summary>
public static class AssistantSetupLinks
{
    public static string Prompt(string signatureName, Uri apiEndpoint) =>
        $"Please help me set up my \"{signatureName}\" email signature from NorreVio in my email client. " +
        $"If you don't already have the NorreVio MCP connector added, you can add it at {new Uri(apiEndpoint, "mcp").AbsoluteUri} — then use its signature setup tool to walk me through installing it, one step at a time.";

    /// <summary>
    /// The just-connect-the-connector assistant prompt, for a user who hasn't yet added the
    /// NorreVio MCP server to their AI assistant.
    /// </summary>
    public static string ConnectorPrompt(Uri apiEndpoint) => $"""
        Please help me add the NorreVio MCP connector at {new Uri(apiEndpoint, "mcp").AbsoluteUri}, one step at a time, so that you can manage my email signatures for me.
        """;

    /// <summary>
    /// The prompt is percent-encoded as a single query value, so quotes, spaces and "&amp;" stay
    /// inside q. The same holds for Claude and Gemini below.
    /// </summary>
    public static string ChatGpt(string prompt) => $"https://chatgpt.com/?q={Uri.EscapeDataString(prompt)}";

    public static string Claude(string prompt) => $"https://claude.ai/new?q={Uri.EscapeDataString(prompt)}";

    public static string Gemini(string prompt) => $"https://gemini.google.com/app?q={Uri.EscapeDataString(prompt)}";
}
