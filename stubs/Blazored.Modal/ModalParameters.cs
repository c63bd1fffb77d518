// Stand-in for the Blazored.Modal package, which no registry here serves: only the members
// NorreVio's client calls. The parameters a shown component receives, by parameter name.
using System.Collections;

namespace Blazored.Modal;

public class ModalParameters : IEnumerable<KeyValuePair<string, object?>>
{
    private readonly Dictionary<string, object?> _parameters = new();

    public void Add(string parameterName, object? value) => _parameters[parameterName] = value;

    public IEnumerator<KeyValuePair<string, object?>> GetEnumerator() => _parameters.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
