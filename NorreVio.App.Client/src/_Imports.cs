global using Microsoft.AspNetCore.Components.Authorization;
global using Microsoft.AspNetCore.Components.Forms;
global using Microsoft.AspNetCore.Components.Routing;
global using Microsoft.AspNetCore.Components.Web;
global using Microsoft.AspNetCore.Components.Web.Virtualization;
global using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
global using Microsoft.AspNetCore.Components.WebAssembly.Http;
global using Microsoft.JSInterop;
global using NorreVio.App.Client;
global using NorreVio.App.Client.Pages;
global using NorreVio.App.Client.Shared;
global using Microsoft.AspNetCore.Components;
global using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
global using NorreVio.Api.Client;
global using Newtonsoft.Json;
global using static System.Net.WebRequestMethods;

namespace NorreVio.App.Client;

/// <summary>
/// Global usings above apply to every file in the assembly, so adding or removing one changes name
/// resolution everywhere, not just here. _Imports.razor beside it holds the usings that Razor needs
/// to find components, and the placeholder member.
/// </summary>
public partial class _Imports
{   
}
