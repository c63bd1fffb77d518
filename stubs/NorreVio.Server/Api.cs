// Stand-in of NorreVio's back end: the API's common part. Every contract in NorreVio.Api.Contracts
// is answered at its RouteTemplate with its HttpMethod; the body is read through ApiClientSerializer
// (GET contracts are built from the route values), checked with DataAnnotations, and handed to the
// handler registered for its type. Problems answer as the contracts' ProblemDetails.
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using System.Security.Claims;
using Microsoft.AspNetCore.SignalR;
using Newtonsoft.Json;
using NodaTime;
using NorreVio.Api.Client;
using NorreVio.Api.Contracts;
using NorreVio.Api.Contracts.Authentication;
using NorreVio.Api.Contracts.Organizations;
using NorreVio.Api.Contracts.Person;
using NorreVio.Api.Contracts.Person.Organizations;
using ContractMethod = NorreVio.Api.Contracts.HttpMethod;
using ProblemDetails = NorreVio.Api.Contracts.ProblemDetails;

namespace NorreVio.Server;

/// <summary>
/// A problem a handler reports; the dispatcher answers it as a ProblemDetails with this status.
/// </summary>
public sealed class ApiProblem(int status, string title, string detail) : Exception(detail)
{
    public int Status { get; } = status;
    public string Title { get; } = title;
    public IDictionary<string, string[]> Errors { get; init; } = new Dictionary<string, string[]>();

    public static ApiProblem NotFound(string what, object id) => new(404, "Not found", $"{what} {id} was not found.");
    public static ApiProblem Forbidden(string detail) => new(403, "Forbidden", detail);
    public static ApiProblem Unauthorized(string detail) => new(401, "Unauthorized", detail);
    public static ApiProblem Invalid(string field, string message) =>
        new(400, "One or more validation errors occurred.", message) { Errors = new Dictionary<string, string[]> { [field] = [message] } };
}

/// <summary>
/// What a handler gets: the state, the caller (from the bearer token) and a way to publish events.
/// </summary>
public sealed class Call(State state, Tokens tokens, Guid? callerId, Uri baseUri)
{
    public State State { get; } = state;
    public Tokens Tokens { get; } = tokens;
    public Guid? CallerId { get; } = callerId;
    /// <summary>The server's own address, ending in a slash.</summary>
    public Uri BaseUri { get; } = baseUri;
    public Instant Now { get; } = SystemClock.Instance.GetCurrentInstant();
    internal List<(IEvent Event, Guid[] To)> Events { get; } = [];

    /// <summary>The signed-in caller's person; 404 once they no longer exist.</summary>
    public PersonReadDto Me => State.Person(CallerId ?? throw ApiProblem.Unauthorized("Sign in first."));

    /// <summary>
    /// Queues an event, sent after the handler returns to everyone it regards (worked out now, from
    /// the state as it is), to the caller and to <paramref name="alsoTo"/>.
    /// </summary>
    public void Publish(IEvent e, params Guid[] alsoTo)
    {
        var to = new HashSet<Guid>(alsoTo);
        if (CallerId is { } caller) to.Add(caller);
        if (e is IRegardingPerson p)
        {
            to.Add(p.PersonId);
            foreach (var org in State.OrganizationsOf(p.PersonId)) to.UnionWith(State.MemberIdsOf(org.Id));
        }
        if (e is IRegardingOrganization o) to.UnionWith(State.MemberIdsOf(o.OrganizationId));
        Events.Add((e, to.ToArray()));
    }

    /// <summary>The caller's membership of the organisation: 404 if it does not exist, 403 if not a member.</summary>
    public OrganizationMembershipDto RequireMember(Guid organizationId)
    {
        State.Organization(organizationId);
        return State.Memberships.FirstOrDefault(m => m.OrganizationId == organizationId && m.PersonId == Me.PersonId)
               ?? throw ApiProblem.Forbidden($"You are not a member of organisation {organizationId}.");
    }

    public RefreshTokensResponseV1 IssueTokens(PersonReadDto person)
    {
        var (auth, refresh) = Tokens.Issue(person);
        return new RefreshTokensResponseV1(auth, refresh);
    }
}

/// <summary>
/// The handler table, keyed by contract type. Adding an operation is one Register call.
/// </summary>
public sealed class Handlers
{
    private readonly Dictionary<Type, Func<Call, object, IResponse>> _handlers = [];

    public Handlers Register<TRequest, TResponse>(Func<Call, TRequest, TResponse> handler)
        where TRequest : INorreVioRequest where TResponse : IResponse
    {
        if (Api.ResponseTypeOf(typeof(TRequest)) != typeof(TResponse))
            throw new InvalidOperationException($"{typeof(TRequest).Name} is not answered with {typeof(TResponse).Name}.");
        _handlers[typeof(TRequest)] = (call, request) => handler(call, (TRequest)request);
        return this;
    }

    public Func<Call, object, IResponse>? For(Type contractType) => _handlers.GetValueOrDefault(contractType);

    public int Count => _handlers.Count;
}

/// <summary>
/// The SignalR hub the client's SignalRMessagePump connects to; the server only sends on it.
/// </summary>
public sealed class MessageBusHub : Hub
{
    public override Task OnConnectedAsync()
    {
        Console.WriteLine($"[hub] connected {Context.ConnectionId} as {Context.UserIdentifier ?? "anonymous"}");
        return base.OnConnectedAsync();
    }
}

/// <summary>SignalR's user id is the person id in the token's Sid claim.</summary>
public sealed class SidUserIdProvider : IUserIdProvider
{
    public string? GetUserId(HubConnectionContext connection) => connection.User?.FindFirst(ClaimTypes.Sid)?.Value;
}

public static class Api
{
    /// <summary>What ApiClient sends without a bearer token, and the version poll of a signed-out page.</summary>
    private static readonly Type[] _anonymous =
        [typeof(SignUpCommandV1), typeof(SignInRequestV1), typeof(RefreshTokensRequestV1), typeof(AppVersionRequestV1)];

    private static readonly ApiClientSerializer _serializer = new();

    public static Type? ResponseTypeOf(Type contract) => contract.GetInterfaces()
        .Where(i => i.IsGenericType)
        .FirstOrDefault(i => i.GetGenericTypeDefinition() == typeof(ICommand<,>) || i.GetGenericTypeDefinition() == typeof(IRequest<,>))
        ?.GetGenericArguments()[1];

    /// <summary>Maps every contract's route; answers how many there are.</summary>
    public static int Map(WebApplication app)
    {
        var count = 0;
        const BindingFlags statics = BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly;
        foreach (var type in typeof(INorreVioRequest).Assembly.GetTypes().Where(t => !t.IsAbstract && ResponseTypeOf(t) != null))
        {
            var route = type.GetField(nameof(INorreVioRequest.RouteTemplate), statics)?.GetValue(null) as string;
            var method = type.GetField(nameof(INorreVioRequest.HttpMethod), statics)?.GetValue(null) as ContractMethod?;
            if (route == null || method == null) continue;
            app.MapMethods(route, [method == ContractMethod.Get ? "GET" : "POST"], (RequestDelegate)(ctx => Dispatch(ctx, type)));
            count++;
        }

        app.Map("api/{**rest}", (RequestDelegate)(ctx => WriteProblem(ctx, new ApiProblem(404, "Not found", $"No operation answers {ctx.Request.Method} {ctx.Request.Path}."))));
        return count;
    }

    private static async Task Dispatch(HttpContext ctx, Type type)
    {
        var state = ctx.RequestServices.GetRequiredService<State>();
        var callerId = Guid.TryParse(ctx.User.FindFirst(ClaimTypes.Sid)?.Value, out var id) ? id : (Guid?)null;
        var call = new Call(state, ctx.RequestServices.GetRequiredService<Tokens>(), callerId,
            new Uri($"{ctx.Request.Scheme}://{ctx.Request.Host}/"));
        try
        {
            if (callerId == null && !_anonymous.Contains(type))
                throw ApiProblem.Unauthorized($"{type.Name} needs a valid bearer token.");

            var handler = ctx.RequestServices.GetRequiredService<Handlers>().For(type)
                          ?? throw new ApiProblem(501, "Not implemented", $"{type.Name} is not implemented in the stand-in of the back end.");
            var body = await new StreamReader(ctx.Request.Body).ReadToEndAsync();
            var request = string.IsNullOrWhiteSpace(body) ? Bind(type, ctx.Request.RouteValues) : Deserialize(type, body);
            Validate(request);
            string json;
            lock (state.Lock) json = ToJson(handler(call, request), ResponseTypeOf(type)!);

            Console.WriteLine($"[api] {ctx.Request.Method} {ctx.Request.Path} {type.Name} by {callerId?.ToString() ?? "anonymous"}: 200");
            ctx.Response.ContentType = "application/json";
            await ctx.Response.WriteAsync(json);
        }
        catch (ApiProblem problem)
        {
            call.Events.Clear();
            Console.WriteLine($"[api] {ctx.Request.Method} {ctx.Request.Path} {type.Name}: {problem.Status} {problem.Message}");
            await WriteProblem(ctx, problem);
        }
        catch (Exception ex)
        {
            call.Events.Clear();
            Console.WriteLine($"[api] {ctx.Request.Method} {ctx.Request.Path} {type.Name}: 500 {ex}");
            await WriteProblem(ctx, new ApiProblem(500, "Server error", ex.Message));
        }

        try
        {
            await Send(ctx.RequestServices.GetRequiredService<IHubContext<MessageBusHub>>(), call.Events);
        }
        catch (Exception ex)
        {
            Console.WriteLine($"[hub] sending the events of {type.Name} failed: {ex}");
        }
    }

    private static object Deserialize(Type type, string body)
    {
        try
        {
            using var reader = new JsonTextReader(new StringReader(body));
            return _serializer.Deserialize(reader, type) ?? throw new JsonSerializationException("The body was null.");
        }
        catch (JsonException ex)
        {
            throw ApiProblem.Invalid("body", $"The body is not a {type.Name}: {ex.Message}");
        }
    }

    /// <summary>
    /// A GET contract has no body: it is built through its parameterless constructor and its
    /// properties are filled from the route's placeholders (matched ignoring case).
    /// </summary>
    private static object Bind(Type type, RouteValueDictionary routeValues)
    {
        var request = Activator.CreateInstance(type, nonPublic: true)!;
        foreach (var (key, value) in routeValues)
        {
            var property = type.GetProperty(key, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            if (property is not { CanWrite: true } || value is not string text) continue;
            try
            {
                property.SetValue(request, TypeDescriptor.GetConverter(property.PropertyType).ConvertFromInvariantString(text));
            }
            catch (Exception ex)
            {
                throw ApiProblem.Invalid(property.Name, $"'{text}' is not a valid {property.PropertyType.Name}: {ex.Message}");
            }
        }
        return request;
    }

    /// <summary>
    /// Checks every property's attributes, going into the contracts' own nested objects and arrays.
    /// </summary>
    public static void Validate(object request)
    {
        var errors = new Dictionary<string, List<string>>();
        Validate(request, "", errors, 0);
        if (errors.Count > 0)
            throw new ApiProblem(400, "One or more validation errors occurred.",
                string.Join(" ", errors.SelectMany(e => e.Value.Select(m => $"{e.Key}: {m}"))))
            { Errors = errors.ToDictionary(e => e.Key, e => e.Value.ToArray()) };
    }

    private static void Validate(object o, string prefix, Dictionary<string, List<string>> errors, int depth)
    {
        var results = new List<ValidationResult>();
        try
        {
            Validator.TryValidateObject(o, new ValidationContext(o), results, validateAllProperties: true);
        }
        catch (Exception ex)
        {
            results.Add(new ValidationResult(ex.Message));
        }

        foreach (var result in results)
        foreach (var member in result.MemberNames.DefaultIfEmpty(""))
        {
            var key = (prefix + member).TrimEnd('.');
            if (!errors.TryGetValue(key, out var list)) errors[key] = list = [];
            list.Add(result.ErrorMessage ?? "is not valid.");
        }

        if (depth > 4) return;
        foreach (var property in o.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
        {
            if (property.GetIndexParameters().Length > 0) continue;
            object? value;
            try { value = property.GetValue(o); } catch { continue; }
            if (IsContract(value)) Validate(value!, $"{prefix}{property.Name}.", errors, depth + 1);
            else if (value is IEnumerable items and not string)
            {
                var i = 0;
                foreach (var item in items)
                {
                    if (IsContract(item)) Validate(item!, $"{prefix}{property.Name}[{i}].", errors, depth + 1);
                    i++;
                }
            }
        }
    }

    private static bool IsContract(object? value) =>
        value != null && value.GetType().IsClass && value.GetType().Assembly == typeof(INorreVioRequest).Assembly;

    public static string ToJson(object value, Type declaredType)
    {
        var writer = new StringWriter();
        _serializer.Serialize(new JsonTextWriter(writer), value, declaredType);
        return writer.ToString();
    }

    public static async Task WriteProblem(HttpContext ctx, ApiProblem problem)
    {
        var details = new ProblemDetails($"https://httpstatuses.io/{problem.Status}", problem.Title, problem.Status,
            problem.Message, ctx.Request.Path, new Dictionary<string, object>()) { Errors = problem.Errors };
        ctx.Response.StatusCode = problem.Status;
        ctx.Response.ContentType = "application/problem+json";
        await ctx.Response.WriteAsync(ToJson(details, typeof(ProblemDetails)));
    }

    /// <summary>
    /// Sends each event under its type's short name (what SignalRMessagePump subscribes to): to
    /// everyone for IRegardingEveryone, else to the connections of the people it was published to.
    /// </summary>
    private static async Task Send(IHubContext<MessageBusHub> hub, IEnumerable<(IEvent Event, Guid[] To)> events)
    {
        foreach (var (e, to) in events)
        {
            var name = e.GetType().Name;
            Console.WriteLine($"[hub] {name} to {(e is IRegardingEveryone ? "everyone" : string.Join(", ", to))}");
            var clients = e is IRegardingEveryone ? hub.Clients.All : hub.Clients.Users(to.Select(g => g.ToString()).ToArray());
            await clients.SendAsync(name, e);
        }
    }
}
