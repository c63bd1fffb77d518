/*
 * Holds one email client's name, its ordered setup steps, and an optional reference URL with the
 * step it belongs to.
 */
using NullGuard;

namespace NorreVio.Common.SignatureSnippetGeneration;

public class ClientSetupInstructions
{
	public ClientSetupInstructions([AllowNull] string client, [AllowNull] string[] steps, [AllowNull] Uri? referenceUrl = null, int? referenceStep = null)
	{
		if (client == null) throw new ArgumentNullException(nameof(client));
		if (steps == null) throw new ArgumentNullException(nameof(steps));
		
		Client = client;
		Steps = steps;
		ReferenceUrl = referenceUrl;
		ReferenceStep = referenceStep;
	}

	public string Client { get; }

	public string[] Steps { get; }

	public Uri? ReferenceUrl { get; }

	/// <summary>
	/// In the shown data this counts from zero, so 1 points at the second entry of Steps.
	/// </summary>
	public int? ReferenceStep { get; }
}
