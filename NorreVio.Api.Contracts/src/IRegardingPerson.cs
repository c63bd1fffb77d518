/*
 * Marks a contract tied to one person by PersonId.
 */
using System;

namespace NorreVio.Api.Contracts;

public interface IRegardingPerson
{
    Guid PersonId { get; }
}
