/*
 * Empty reply to the organization's bulk signature update; no data.
 */
using NorreVio.Api.Contracts.Person.Signatures;

namespace NorreVio.Api.Contracts.Person.Signatures;

public class UpdateSignaturesResponseV1 : IResponse
{
    public UpdateSignaturesResponseV1() { }
}
