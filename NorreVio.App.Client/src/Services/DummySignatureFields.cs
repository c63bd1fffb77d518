/*
 * Wraps a dictionary of field names to string values, keeping the given reference as is.
 */
using System.Collections.Generic;

namespace NorreVio.App.Client.Services;

public class DummySignatureFields
{
    public DummySignatureFields(IDictionary<string, string> fields)
    {
        Fields = fields;
    }

    public IDictionary<string, string> Fields { get; }
}
