namespace NorreVio.Common.Routes.App.KnowledgeBase.DomainNames;

/// <summary>
/// Represents the route for domain names based knowledge base articles.
/// </summary>
public abstract class DomainNamesRoute : RazorRoute
{
	/// <summary>
	/// Stores both path values without checks; each subclass rejects nulls itself.
	/// </summary>
	protected DomainNamesRoute(string domainName, string cnameTarget)
	{
		DomainName = domainName;
		CnameTarget = cnameTarget;
	}

	public string DomainName { get; }

	public string CnameTarget { get; }
}
