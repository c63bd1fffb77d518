/*
 * Marks a route property to be emitted in the query string, not the path.
 */
using System;

namespace NorreVio.Common.Routes;

[AttributeUsage(AttributeTargets.Property)]
public sealed class QueryStringParameterAttribute : Attribute;
