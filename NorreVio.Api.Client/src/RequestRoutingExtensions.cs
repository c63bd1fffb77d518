/*
 * Works out a message's URL route and HTTP method from public static fields declared on its
 * concrete type, found by reflection under names taken from INorreVioRequest. Placeholders in
 * braces in the route template are filled from the instance's public properties. A missing field
 * or null value fails through AssertNotNull.
 */
namespace NorreVio.Api.Client;

using Common;
using Common.ExtensionMethods;
using Contracts;
using System.Reflection;
using System.Text.RegularExpressions;

internal static class RequestRoutingExtensions
{
    public static string RouteFor<TCommand, TResponse>(this ICommand<TCommand, TResponse> command)
        where TCommand : ICommand<TCommand, TResponse>
        where TResponse : IResponse => RouteForObject(command);

    public static string RouteFor<TRequest, TResponse>(this IRequest<TRequest, TResponse> request)
        where TRequest : IRequest<TRequest, TResponse>
        where TResponse : IResponse => RouteForObject(request);

    public static System.Net.Http.HttpMethod MethodFor<TCommand, TResponse>(this ICommand<TCommand, TResponse> command)
        where TCommand : ICommand<TCommand, TResponse>
        where TResponse : IResponse => MethodForType(command.GetType());

    public static System.Net.Http.HttpMethod MethodFor<TRequest, TResponse>(this IRequest<TRequest, TResponse> request)
        where TRequest : IRequest<TRequest, TResponse>
        where TResponse : IResponse => MethodForType(request.GetType());

    /// <summary>
    /// A template people/{Id}/notes with Id 42 gives people/42/notes; matching ignores case, so
    /// {id} is filled too, and a null property leaves its placeholder in place.
    /// </summary>
    private static string RouteForObject(object o)
    {
        var type = o.GetType();
        var route = RouteTemplateForType(type);
        var properties = type.GetProperties(BindingFlags.Instance | BindingFlags.Public);
        foreach (var property in properties)
        {
            var value = property.GetValue(o);
            if (value is null) continue;

            var placeholder = "{" + property.Name + "}";
            var valueText = value.ToString().AssertNotNull();
            // Dollar signs are doubled because Regex.Replace treats $ in the replacement as a
            // substitution marker; doubled, it stays literal.
            route = Regex.Replace(route, Regex.Escape(placeholder), valueText.Replace("$", "$$"),
                RegexOptions.IgnoreCase);
        }

        return route;
    }

    internal static string RouteTemplateForType(Type type)
    {
        // DeclaredOnly means a field inherited from a base class is not found, so each concrete
        // message type must declare its own.
        var routeTemplateField = type.GetField(nameof(INorreVioRequest.RouteTemplate),
            BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly);
        return (string)routeTemplateField.AssertNotNull().GetValue(null).AssertNotNull();
    }

    internal static System.Net.Http.HttpMethod MethodForType(Type type)
    {
        var httpMethodField = HttpMethodFieldForType(type);
        // This HttpMethod is the imported enum, not System.Net.Http.HttpMethod; only Get and Post
        // are mapped, and any other value throws ArgumentOutOfRangeException.
        switch ((HttpMethod)httpMethodField.AssertNotNull().GetValue(null).AssertNotNull())
        {
            case HttpMethod.Get: return System.Net.Http.HttpMethod.Get;
            case HttpMethod.Post: return System.Net.Http.HttpMethod.Post;
            default: throw new ArgumentOutOfRangeException();
        }
    }

    internal static FieldInfo HttpMethodFieldForType(Type type) => type.GetField(nameof(INorreVioRequest.HttpMethod),
        BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly).AssertNotNull();
}
