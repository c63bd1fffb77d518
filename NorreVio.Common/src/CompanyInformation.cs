/*
 * Holds fixed legal identifiers and terms-of-service timing, and decides whether a user's recorded
 * acceptance is too old to stand.
 */
using NodaTime;

namespace NorreVio.Common;

public static class CompanyInformation
{
	public static string LegalName { get; } = "NorreVio Pty. Ltd.";
	public static string ABN { get; } = "49 639 500 299";
	public static string ACN { get; } = "639 500 299";

	public static Instant TermsOfServicePublishedAt { get; } = Instant.FromUtc(2026, 10, 31, 0, 0);

	public static Duration TermsOfServiceGracePeriod { get; } = Duration.FromDays(30);
	
	public static bool RequiresTermsOfServiceReacceptance(Instant? acceptedTermsAt) =>
		RequiresTermsOfServiceReacceptance(acceptedTermsAt, TermsOfServicePublishedAt);
	
	/// <summary>
	/// A null acceptance always needs reacceptance. Otherwise, acceptance earlier than 30 days
	/// before publication needs it: 31 days before does, while 30 or 10 days before does not.
	/// </summary>
	public static bool RequiresTermsOfServiceReacceptance(Instant? acceptedTermsAt, Instant termsPublishedAt) =>
		!acceptedTermsAt.HasValue || acceptedTermsAt < termsPublishedAt - TermsOfServiceGracePeriod;
}
