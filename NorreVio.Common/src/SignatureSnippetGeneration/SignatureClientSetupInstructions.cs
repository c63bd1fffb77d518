/*
 * Supplies a fixed, ordered list of setup instructions for four email clients, each starting with
 * the shared copy step, and looks up one entry by its exact client name.
 */
using NullGuard;

namespace NorreVio.Common.SignatureSnippetGeneration;

public static class SignatureClientSetupInstructions
{
	/// <summary>
	/// Placed first in every client's steps, so the snippet is on the clipboard before any paste
	/// step.
	/// </summary>
	private const string CopyStep = "Copy the signature snippet (on the NorreVio setup page, click the \"Copy to clipboard\" button).";
	public const string Gmail = "Gmail";
	public const string Outlook = "Outlook";
	public const string AppleMail = "Apple Mail";
	public const string AnyOtherClient = "Any other email client";

	/// <summary>
	/// Use the public constants: the match is ordinal and case-sensitive, so "gmail" or any unknown
	/// name makes Single throw InvalidOperationException.
	/// </summary>
	public static ClientSetupInstructions For([AllowNull] string client)
	{
		if (client == null) throw new ArgumentNullException(nameof(client));
		return All.Single(c => c.Client == client) ?? throw new InvalidOperationException();	
	}

	/// <summary>
	/// Built once at type initialization; the constants it uses are compile-time values, so the
	/// order of initialization does not matter.
	/// </summary>
	public static IReadOnlyList<ClientSetupInstructions> All { get; } =
	[
		new(
			client: Gmail,
			steps:
			[
				CopyStep,
				"Open your Gmail settings page.",
				"Under \"Signature\", create a new signature or select the one to replace, and paste the snippet into the signature box.",
				"Choose this signature for new emails and/or replies, then click \"Save changes\" at the bottom of the page."
			],
			referenceUrl: new("https://mail.google.com/mail/u/0/#settings/general"), referenceStep: 1),
		new(
			client: Outlook,
			steps:
			[
				CopyStep,
				"In Outlook, open Settings and find the Signatures settings (in the new Outlook and Outlook on the web: Settings > Accounts > Signatures; in classic Outlook: File > Options > Mail > Signatures).",
				"Create a new signature (or select the one to replace) and paste the snippet into the signature editor.",
				"Choose this signature as the default for new messages and/or replies and forwards, then save."
			]),
		new(
			client: AppleMail,
			steps:
			[
				CopyStep,
				"In Mail, choose Mail > Settings (or Preferences) and open the Signatures tab.",
				"Click + to add a signature, choose the account it is for, and paste the snippet into the signature box.",
				"If the signature changes when you paste it, untick \"Always match my default message font\" and paste again.",
				"Close the settings window and save when asked."
			]),
		new(
			client: AnyOtherClient,
			steps:
			[
				CopyStep,
				"Paste the signature into your email client's signature box and save."
			])
	];
}
