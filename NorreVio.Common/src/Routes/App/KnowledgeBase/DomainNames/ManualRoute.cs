/*
 * Knowledge base route for manual domain setup, filled with a domain name and a CNAME target.
 */
using System.Diagnostics.CodeAnalysis;

namespace NorreVio.Common.Routes.App.KnowledgeBase.DomainNames;

public class ManualRoute : DomainNamesRoute
{
	[SuppressMessage("Naming", "CA1727: Use PascalCasing", Justification = "This casing is required by Razor.")]
	public const string Template = "/knowledge-base/domain-names/manual/{domainName}/{cnameTarget}";

	public ManualRoute(string domainName, string cnameTarget)
	: base(domainName, cnameTarget)
	{
		// Runs after the base constructor has stored both values; a null argument still aborts
		// construction.
		ArgumentNullException.ThrowIfNull(domainName);
		ArgumentNullException.ThrowIfNull(cnameTarget);
	}
}
