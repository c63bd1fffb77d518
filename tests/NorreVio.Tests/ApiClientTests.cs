/*
 * Checks the API client that ApiClientBuilder builds, without a network: RecordingHandler stands
 * in as the HttpClient's message handler, keeps the last request and its body, and answers every
 * call with one fixed status and body. Queries must go out as GETs to their filled route with the
 * bearer token and no body. Commands must go out as POSTs carrying JSON with a type discriminator.
 * Error statuses must turn into a user-error exception for 4xx and a server-error exception for
 * 5xx, each carrying problem details and the raw body.
 */
using System.Net;
using System.Text;
using NorreVio.Api.Client;
using NorreVio.Api.Contracts.Organizations.FieldDefaults;
using NorreVio.Api.Contracts.Person.Signatures;
using NorreVio.Common.Serialization;
using Xunit;

namespace NorreVio.Tests;

public class ApiClientTests
{
	/// <summary>
	/// Two distinct fixed ids, so the expected URLs can be written out and would show which id
	/// fills each route placeholder.
	/// </summary>
	private static readonly Guid _id1 = Guid.Parse("11111111-2222-3333-4444-555555555555");
	private static readonly Guid _id2 = Guid.Parse("66666666-7777-8888-9999-000000000000");

	private sealed class RecordingHandler(HttpStatusCode statusCode, string responseBody) : HttpMessageHandler
	{
		public HttpRequestMessage? Request { get; private set; }
		public string? RequestBody { get; private set; }

		protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
		{
			Request = request;
			// Left null when the request has no content, which is how the GET test proves that no
			// body was sent.
			RequestBody = request.Content == null ? null : await request.Content.ReadAsStringAsync(cancellationToken);
			// The content type is always application/json, even for the empty and HTML bodies of
			// the error tests, so the client cannot rely on that header to decide whether a body
			// is problem JSON.
			return new HttpResponseMessage(statusCode) { Content = new StringContent(responseBody, Encoding.UTF8, "application/json") };
		}
	}

	/// <summary>
	/// The token callback always yields "token", so the Authorization header must read "Bearer
	/// token"; the endpoint ends in a slash, and routes are expected to be appended under it.
	/// </summary>
	private static IApiClient Client(RecordingHandler handler) => new ApiClientBuilder()
		.WithHttpClient(new HttpClient(handler))
		.WithEndpoint(new Uri("https://api.example.com/"))
		.WithBearerTokenCallback(_ => Task.FromResult("token"))
		.WithLogger(Serilog.Core.Logger.None)
		.Build();

	[Fact]
	public async Task Request_GetsFilledRouteWithBearerTokenAndNoBody()
	{
		var handler = new RecordingHandler(HttpStatusCode.OK, "{}");

		await Client(handler).Request(new FetchSignatureRequestV1(_id1, _id2), CancellationToken.None);

		Assert.Equal(HttpMethod.Get, handler.Request!.Method);
		// The first constructor argument fills the person segment and the second fills the
		// signature segment of the route.
		Assert.Equal($"https://api.example.com/api/person/{_id1}/signatures/{_id2}/v1", handler.Request.RequestUri!.ToString());
		Assert.Equal("Bearer token", handler.Request.Headers.Authorization!.ToString());
		Assert.Null(handler.RequestBody);
	}

	[Fact]
	public async Task Do_PostsCommandAsTypedJsonToFilledRoute()
	{
		var handler = new RecordingHandler(HttpStatusCode.OK, "{}");
		var command = new UpdateOrganizationFieldDefaultsCommandV1(_id1,
			[new FieldDefaultDto("GivenName", "Susan", FieldDefaultMode.Enforce)]);

		await Client(handler).Do(command, CancellationToken.None);

		Assert.Equal(HttpMethod.Post, handler.Request!.Method);
		Assert.Equal($"https://api.example.com/api/organizations/{_id1}/field-defaults/update/v1", handler.Request.RequestUri!.ToString());
		// The body must name its concrete type, so that deserializing it as object through
		// ApiClientSerializer gives back an UpdateOrganizationFieldDefaultsCommandV1 with its id
		// and enforce mode intact.
		Assert.Contains("\"$type\"", handler.RequestBody);
		var sent = Assert.IsType<UpdateOrganizationFieldDefaultsCommandV1>(
			new ApiClientSerializer().FromJson<object>(handler.RequestBody!));
		Assert.Equal(_id1, sent.OrganizationId);
		Assert.Equal(FieldDefaultMode.Enforce, Assert.Single(sent.FieldDefaults).Mode);
	}

	[Theory]
	[InlineData(HttpStatusCode.BadRequest, true, typeof(UserErrorApiClientException))]
	[InlineData(HttpStatusCode.NotFound, false, typeof(UserErrorApiClientException))]
	[InlineData(HttpStatusCode.InternalServerError, true, typeof(ServerErrorApiClientException))]
	[InlineData(HttpStatusCode.ServiceUnavailable, false, typeof(ServerErrorApiClientException))]
	public async Task Request_MapsErrorStatusToExceptionWithProblemDetails(HttpStatusCode status, bool withProblemBody, Type expectedException)
	{
		// The $$ raw string keeps single braces as JSON and interpolates only in double braces;
		// for BadRequest this gives "status":400. Rows without a problem body send an empty
		// string.
		var body = withProblemBody
			? $$"""{"type":"about:blank","title":"It failed","status":{{(int)status}},"detail":"d","instance":"i"}"""
			: string.Empty;
		var handler = new RecordingHandler(status, body);

		// ThrowsAnyAsync accepts any subclass of ApiClientException, and IsType then pins the
		// exact one named by the data row.
		var exception = await Assert.ThrowsAnyAsync<ApiClientException>(
			() => Client(handler).Request(new FetchSignatureRequestV1(_id1, _id2), CancellationToken.None));

		Assert.IsType(expectedException, exception);
		Assert.Equal((int)status, exception.ProblemDetails!.Status);
		// Even with an empty body, ProblemDetails is filled in: its status comes from the response
		// and its title falls back to the reason phrase .NET gives that status, such as "Not
		// Found" for 404.
		Assert.Equal(withProblemBody ? "It failed" : new HttpResponseMessage(status).ReasonPhrase, exception.ProblemDetails.Title);
		Assert.Equal(body, exception.RawResponse);
	}

	[Theory]
	[InlineData(HttpStatusCode.BadGateway, typeof(ServerErrorApiClientException))]
	[InlineData(HttpStatusCode.Forbidden, typeof(UserErrorApiClientException))]
	public async Task Request_MapsErrorStatusWithHtmlBodyToExceptionWithStatusAndBody(HttpStatusCode status, Type expectedException)
	{
		// An HTML body that is not problem JSON; the client must still report the status and keep
		// the body unchanged, for a 502 and for a 403 alike.
		const string body = "<html><body><h1>Gateway error</h1></body></html>";
		var handler = new RecordingHandler(status, body);

		var exception = await Assert.ThrowsAnyAsync<ApiClientException>(
			() => Client(handler).Request(new FetchSignatureRequestV1(_id1, _id2), CancellationToken.None));

		Assert.IsType(expectedException, exception);
		Assert.Equal((int)status, exception.ProblemDetails!.Status);
		Assert.Equal(body, exception.RawResponse);
	}
}
