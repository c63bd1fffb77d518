/*
 * Template window statuses numbered 0 to 2: Current, Future, Expired.
 */
namespace NorreVio.Api.Contracts.Templates;

public enum TemplateWindowStatus
{
    Current,
    Future,
    Expired
}
