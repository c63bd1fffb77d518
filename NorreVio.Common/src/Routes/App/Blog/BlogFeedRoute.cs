using System.Diagnostics.CodeAnalysis;

namespace NorreVio.Common.Routes.App.Blog;

/// <summary>
/// Represents the blog RSS feed endpoint.
/// </summary>
public class BlogFeedRoute : RazorRoute
{
	/// <summary>
	/// Fixed path with no parameters.
	/// </summary>
	[SuppressMessage("Naming", "CA1727: Use PascalCasing", Justification = "This casing is required by Razor.")]
	public const string Template = "/blog/rss.xml";
}
