/*
 * Fixed, parameterless route for the blog index at /blog.
 */
using System.Diagnostics.CodeAnalysis;

namespace NorreVio.Common.Routes.App.Blog;

public class BlogRoute : RazorRoute
{
	[SuppressMessage("Naming", "CA1727: Use PascalCasing", Justification = "This casing is required by Razor.")]
	public const string Template = "/blog";
}
