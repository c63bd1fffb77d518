/*
 * Addresses one blog post by its slug; the slug is required, so a null argument throws, while an
 * empty string passes.
 */
using System.Diagnostics.CodeAnalysis;

namespace NorreVio.Common.Routes.App.Blog;

public class BlogPostRoute : RazorRoute
{
	[SuppressMessage("Naming", "CA1727: Use PascalCasing", Justification = "This casing is required by Razor.")]
	public const string Template = "/blog/{Slug}";

	public BlogPostRoute(string slug)
	{
		ArgumentNullException.ThrowIfNull(slug);

		Slug = slug;
	}

	public string Slug { get; }
}
