/*
 * Response type with no members; it carries no data back to the caller.
 */
namespace NorreVio.Api.Contracts.Authentication;

public class SignUpResponseV1 : IResponse
{
}
