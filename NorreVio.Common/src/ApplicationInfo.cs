/*
 * Exposes this assembly's name, its version and the text of its informational version attribute as
 * static values, computed once when the class is first used.
 */
using NorreVio.Common.ExtensionMethods;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace NorreVio.Common;

public static class ApplicationInfo
{
	public static readonly AssemblyName AssemblyName = typeof(ApplicationInfo).Assembly
		.GetName();

	public static readonly Version AssemblyVersion =
		AssemblyName.Version.AssertNotNull("Value was asserted to be not null but was null");
	
	/// <summary>
	/// Returns the attribute's InformationalVersion text exactly as stored; nothing here parses or
	/// trims it.
	/// </summary>
	public static string CommitHash { get; } =
		typeof(ApplicationInfo).Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()
			.AssertNotNull("Value was asserted to be not null but was null").InformationalVersion;
}
